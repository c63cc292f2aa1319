/*
 * Code-behind for a Blazor component that edits a TipoInstalacaoDto inside a Radzen dialog. On
 * initialisation it either builds a new DTO with defaults or loads an existing one through
 * tipoInstalacaoManager. Salvar checks the description, saves through the same manager and may
 * close the dialog. Sair closes it without saving. Failures are reported as toast messages rather
 * than thrown.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.TiposInstalacao;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using ElleTra.WebAssembly.Dialogs;
using System;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Pages.TiposInstalacao
{
    public partial class TipoInstalacaoPage : ComponentBase
    {
        [Inject] private Microsoft.JSInterop.IJSRuntime js { get; set; }
        [Inject] private Radzen.DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }
        private Variant variant = Variant.Text;

        [Inject] public ITipoInstalacaoManager tipoInstalacaoManager { get; set; }

        [Parameter] public int TipoInstalacaoId { get; set; }

        #region Componentes


        private LoadingDialog loadingDialog;
        #endregion

        #region Objetos de Edição

        private TipoInstalacaoDto TipoInstalacao;

        #endregion
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await CarregarEditModel();
        }

        private async Task CarregarEditModel()
        {
            try
            {
                // An id of 0 means a new record, which starts with TensaoFase 127, Monofasico and
                // Residencial instead of a server round trip.
                if (TipoInstalacaoId == 0)
                {
                    TipoInstalacao = new TipoInstalacaoDto()
                    {
                        TensaoFase = 127,
                        TipoLigacaoPadrao = TipoLigacaoPadrao.Monofasico,
                        Categoria = CategoriaInstalacao.Residencial
                    };
                }
                else
                {
                    IResponse<TipoInstalacaoDto> tipoInstalacao = await tipoInstalacaoManager.ObterAsync(TipoInstalacaoId);
                    // On failure only the warning is shown, and TipoInstalacao is left unassigned.
                    if (!tipoInstalacao.Succeeded)
                    {
                        await toast.ShowWarning(tipoInstalacao.Messages);
                        return;
                    }
                    TipoInstalacao = tipoInstalacao.Data;
                }
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }

        }
        #region Aplicação
        private async Task Salvar(bool fechar = false)
        {
            // A null or empty Descricao stops the save before any call to the manager. This reads
            // TipoInstalacao, so the model must have been loaded first.
            if (string.IsNullOrEmpty(TipoInstalacao.Descricao))
            {
                await toast.ShowWarning("A descrição deve ser informada.");
                return;
            }
            try
            {
                IResponse response = await tipoInstalacaoManager.SalvarAsync(TipoInstalacao);
                if (!response.Succeeded)
                {
                    await toast.ShowWarning(response.Messages);
                    return;
                }
                await toast.ShowSuccess("Tipo de Instalação salva com sucesso!");
                // A new record always closes the dialog after a successful save. An existing one
                // closes only when fechar is true; otherwise the dialog stays open for more edits.
                if (TipoInstalacaoId == 0 || fechar)
                {
                    radzenDialog.Close(true);

                }

            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        private void Sair()
        {
            // This also closes with true, so the opener receives the same result whether or not
            // anything was saved.
            radzenDialog.Close(true);
        }
        #endregion

    }
}
