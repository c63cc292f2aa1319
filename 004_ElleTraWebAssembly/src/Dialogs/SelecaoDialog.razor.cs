/*
 * Generic selection dialog. The caller supplies the items directly through Items or through an
 * async loader, FuncItems, and supplies FragDescricao to render each item. Picking an item closes
 * the Radzen dialog with that item as its result, and cancelling closes it without one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs;

#pragma warning disable CS8618
public partial class SelecaoDialog<T> : ComponentBase
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }


    [Parameter]
    public IEnumerable<T> Items { get; set; }

    [Parameter]
    public Func<Task<List<T>>> FuncItems { get; set; }

    [Parameter]
    public Func<T, RenderFragment> FragDescricao { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The loader runs once, during initialization, and its list replaces any Items passed in.
        if(FuncItems != null)
        {
            Items = await FuncItems.Invoke();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
    }


    /// <summary>
    /// The chosen item becomes the result that the dialog's opener receives.
    /// </summary>
    private void SelecionarItem(T item)
    {
        radzenDialog.Close(item);
    }

    /// <summary>
    /// Closing without a value gives the opener a null result.
    /// </summary>
    private void Cancelar()
    {
        radzenDialog.Close();
    }
}
#pragma warning restore CS8618
