/*
 * A Blazor component that only receives injected services (JS interop, Radzen dialogs, navigation
 * and toast notifications) and renders nothing or defines no behaviour of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Components
{
    public class AlterarTituloComponent : ComponentBase
    {
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }
    }
}
