/*
 * Dialog code-behind whose only input is the Detalhes text supplied by the caller; it declares the
 * injected services but has no state or handlers of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs;

#pragma warning disable CS8618
public partial class VerDetalhesDialog : ComponentBase
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }

    [Parameter]
    public string Detalhes { get; set; }
}
#pragma warning restore CS8618
