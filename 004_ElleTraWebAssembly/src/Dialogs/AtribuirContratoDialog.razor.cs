/*
 * Assigns a contract to a title for a billing month. AtribuirContrato checks that a contract and a
 * period are chosen, then sends an AtribuirContratoCommand carrying the period's year and month.
 * Warnings, success and errors are shown as toasts. The dialog closes with true on success and
 * null on cancel, and the cascaded loading overlay wraps the whole call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs
{
    public partial class AtribuirContratoDialog : ComponentBase
    {
        /// <summary>
        /// Comes from an enclosing component and may be absent, so every use goes through the
        /// null-conditional operator.
        /// </summary>
        [CascadingParameter]
        public LoadingDialog LoadingDialog { get; set; }

        [Inject]
        public ITituloManager tituloManager { get; set; }

        [Parameter]
        public int TituloId { get; set; }

        [Parameter]
        public List<ContratoDto> Contratos { get; set; }

        private int? contratoSelecionado;
        /// <summary>
        /// Defaults to today; only the year and month are sent, so the day is ignored.
        /// </summary>
        private DateOnly? periodo = DateOnly.FromDateTime(DateTime.Today);
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }

        private async Task AtribuirContrato()
        {
            // Opened before validation, so the early returns still pass through finally, which
            // closes it.
            LoadingDialog?.Open();
            try
            {
                if (contratoSelecionado == null)
                {
                    await toast.ShowWarning("Selecione o contrato");
                    return;
                }
                if (periodo == null)
                {
                    await toast.ShowWarning("Selecione o periodo");
                    return;
                }
                var response = await tituloManager.AtribuirContrato(new AtribuirContratoCommand
                {
                    TituloId = TituloId,
                    ContratoId = contratoSelecionado.Value,
                    PeriodoAno = periodo?.Year,
                    PeriodoMes = periodo?.Month
                });

                if (!response.Succeeded)
                {
                    // Server messages are shown as a warning, and the dialog stays open for
                    // another try.
                    await toast.ShowWarning(response.Messages);
                    return;
                }

                await toast.ShowSuccess("Contrato atribuido com sucesso");
                radzenDialog.Close(true);
            }
            catch (Exception ex)
            { 
                await toast.ShowError(ex.Message);
            }
            finally
            { 
                LoadingDialog?.Close();
            }
        }

        private void Cancelar()
        {
            // Null marks a cancel, distinct from the true returned on success.
            radzenDialog.Close(null);
        }
    }
}
