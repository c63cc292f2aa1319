/*
 * Code-behind for a dialog component that only receives injected services (JS runtime, Radzen
 * dialog service, navigation and toast notifications) and declares no parameters, state or
 * handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs;

#pragma warning disable CS8618
public partial class CartaoCreditoDialog : ComponentBase
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }
}
#pragma warning restore CS8618
