/*
 * Dialog code-behind that sends the bound ConfigWebhookCommand to ICarteiraCobrancaManager and
 * reports the outcome through toasts. Configurar closes the Radzen dialog with true only after a
 * successful call. Cancelar closes it with false, so the code that opened the dialog can tell the
 * two outcomes apart.
 */
using Microsoft.AspNetCore.Components;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;


namespace ElleTra.WebAssembly.Dialogs
{
    public partial class ConfigurarWebhookDialog
    {
        private bool gerarAuto = true;
        private LoadingDialog loadingDialog;

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; } 
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }
        [Inject] public ICarteiraCobrancaManager manager { get; set; }
        [Parameter] public ConfigWebhookCommand Command { get; set; }        
       

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }
       
        protected override Task OnInitializedAsync()
        {            
            return base.OnInitializedAsync();
        }

        private async Task Configurar()
        {
            try
            {
                // The Command arrives as a parameter from the opener and is passed on as is, with
                // no local checks.
                var result = await manager.AdicionarWebhookAsync(Command);
                // On a failed result the returned messages are shown as a warning and the method
                // returns early, so the dialog stays open for another attempt.
                if (!result.Succeeded)
                {
                    await toast.ShowWarning(result.Messages);
                    return;
                }
                await toast.ShowSuccess("Webhook configurado com sucesso!");
                
                // This line is reached only after success, and true becomes the dialog's result
                // for the caller.
                radzenDialog.Close(true);
            }
            catch (Exception ex)
            {
                // An exception from the call or from a toast lands here as an error toast, and the
                // dialog stays open.
                await toast.ShowError(ex.Message);
            }            
        }

        private void Cancelar()
        {
            radzenDialog.Close(false);
        }
    }
}
