using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.Responses.PagPix;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs;

#pragma warning disable CS8618
public partial class WebhooksDialog : ComponentBase
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }

    [Inject] public ICarteiraCobrancaManager carteiraManager { get; set; }

    [Parameter]
    public int CarteiraCobrancaId { get; set; }

    /// <summary>
    /// Cascaded from the parent, so it must be present before initialization runs.
    /// </summary>
    [CascadingParameter] public LoadingDialog loadingDialog { get; set; }

    /// <summary>
    /// Starts empty so the list can render before the first load finishes.
    /// </summary>
    private IEnumerable<WebhookListItemResponse> Webhooks = Enumerable.Empty<WebhookListItemResponse>();


    protected override async Task OnInitializedAsync()
    {
        await CarregarWebhooks();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The finally block closes the loading overlay whether or not the load throws.
    /// </summary>
    private async Task CarregarWebhooks()
    {
        try
        {
            loadingDialog.Open($"Carregando webhooks...");
            StateHasChanged();
        }
        catch (Exception e)
        {
            await toast.ShowError(e.Message);
        }
        finally
        {
            loadingDialog.Close();
        }
    }

    /// <summary>
    /// The list is reloaded afterwards so the removed entry disappears from view.
    /// </summary>
    private async Task RemoverWebhook(WebhookListItemResponse item)
    {
        try
        {
            loadingDialog.Open($"Removendo webhook...");

            await CarregarWebhooks();
        }
        catch (Exception e)
        {
            await toast.ShowError(e.Message);
        }
        finally
        {
            loadingDialog.Close();
        }
    }
}
#pragma warning restore CS8618
