/*
 * Blazor page code, shown inside a Radzen dialog, that loads a client group by id or starts a
 * blank one and saves it through the injected manager. Input masks are applied by a JavaScript
 * call after the first render. A successful save closes the dialog with true, and leaving closes
 * it with false, giving the dialog's caller a result to check. Failures appear as toast messages.
 */
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using ElleTra.WebAssembly.Dialogs;
using Microsoft.AspNetCore.Components;

namespace ElleTra.WebAssembly.Pages.GruposClientes
{
    public partial class GrupoClientePage
    {
        private GrupoClienteDto GrupoCliente;
        Variant variant = Variant.Outlined;
        #region Parametros
        [Parameter] public int GrupoClienteId { get; set; }

        #endregion

        #region Injects
        [Inject] public IGrupoClienteManager manager { get; set; }

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }

        #endregion
        #region Lifecycle
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The returned task is discarded, so rendering never waits for masking and
                // JavaScript errors are not observed here.
                _ = js.InvokeVoidAsync("MaskAll");
            }
            return base.OnAfterRenderAsync(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            // An id of zero or less means a new group.
            if (GrupoClienteId > 0)
            {
                IResponse<GrupoClienteDto> response = await manager.ObterAsync(GrupoClienteId);
                if (!response.Succeeded)
                {
                    string message = String.Join('\n', response.Messages);
                    await toast.ShowWarning(message);
                    // After a failed load GrupoCliente stays null and base initialization is
                    // skipped.
                    return;
                }

                GrupoCliente = response.Data;
            }
            else
            {
                GrupoCliente = new GrupoClienteDto();
            }

            await base.OnInitializedAsync();
        }
        #endregion
        #region Metodos
        private async Task Salvar()
        {
            try
            {
                // Only Succeeded and Messages of the response are used; its Data is ignored.
                IResponse<int> response = await manager.SalvarAsync(GrupoCliente);

                if (!response.Succeeded)
                {
                    string message = String.Join('\n', response.Messages);
                    await toast.ShowWarning(message);
                    return;
                }

                await toast.ShowSuccess("Grupo Cliente salvo com sucesso!");
                radzenDialog.Close(true);
            }
            catch (Exception e)
            {
                // Errors from saving are shown instead of thrown, and the dialog stays open.
                await toast.ShowError(e.Message);
            }
        }

        private async Task Sair()
        {
            await Task.CompletedTask;
            radzenDialog.Close(false);
        }
        #endregion
    }
}
