/*
 * Declares the configs page component's injected services: JavaScript interop, Radzen dialogs,
 * navigation and toast notifications, with no logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Pages.Configs;

public partial class ConfigsPage : ComponentBase
{
    /// <summary>
    /// The null! initializers only quiet nullable warnings, since Blazor sets injected properties
    /// before the component is first used.
    /// </summary>
    [Inject]
    IJSRuntime js { get; set; } = null!;
    [Inject]
    DialogService radzenDialog { get; set; } = null!;
    [Inject]
    NavigationManager Navigation { get; set; } = null!;
    [Inject]
    IToastNotification toast { get; set; } = null!;
}
