/*
 * Dialog code-behind that looks up one Sicoob boleto by NossoNumero through ITituloManager and
 * keeps the returned DTO in boleto. Every parameter update triggers Consultar. It sets carregando
 * while the request runs, stores the data on success, and reports failures as warning or error
 * toasts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;
using System;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Dialogs
{
    public partial class ConsultarTituloSicoobDialog
    {
        bool carregando = false;

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }
        [Inject] public ITituloManager tituloManager { get; set; }

        [Parameter] public int NossoNumero { get; set; }



        BoletoSicoobDto boleto;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Querying here rather than in OnInitializedAsync fetches again whenever the parent
            // passes a new NossoNumero.
            await Consultar();
        }

        private async Task Consultar()
        {
            carregando = true;
            try
            {
                var result = await tituloManager.ConsultarBoletoSicoobAsync(NossoNumero);
                // A failed result shows its messages as a warning and returns before boleto is
                // assigned.
                if (!result.Succeeded)
                {
                    await toast.ShowWarning(result.Messages);
                    return;
                }
                // boleto changes only on success, so after a failed lookup it keeps any earlier
                // value.
                boleto = result.Data;

            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
            finally
            {
                // The finally block clears the flag after success, an early return or an exception
                // alike.
                carregando = false;
            }
        }
    }
}
