/*
 * Partial code-behind for a dialog that holds a sequence of BoletoSicoobDto in Boletos, alongside
 * injected JS interop, dialog, navigation and toast services, with no methods defined.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs
{
    public partial class ConsultaFaturasSicoob
    {
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }

        private IEnumerable<BoletoSicoobDto> Boletos { get; set; }
    }
}
