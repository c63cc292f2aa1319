/*
 * Dialog that lists the webhooks registered for the CarteiraCobrancaId parameter and lets the user
 * remove them. The list is fetched after the first render and again after each successful removal.
 * Both operations show the loading overlay, report failures as toasts and close the overlay in
 * finally.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Features.CarteirasCobranca.Commands.RemoveWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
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
    /// The dialog renders outside MainLayout's cascade, so it has its own overlay, whose reference
    /// exists from the first render on.
    /// </summary>
    public LoadingDialog loadingDialog { get; set; }

    /// <summary>
    /// Starts empty so the markup can enumerate it before the first load finishes; each load
    /// replaces the whole sequence.
    /// </summary>
    private IEnumerable<WebhookListItemResponse> Webhooks = Enumerable.Empty<WebhookListItemResponse>();


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading waits for the first render so that loadingDialog.Open has a bound component to
        // call.
        if (firstRender)
            await CarregarWebhooks();

        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task CarregarWebhooks()
    {
        try
        {
            loadingDialog.Open($"Carregando webhooks...");
            var response = await carteiraManager.GetWebhooksAsync(new GetWebhooksQuery { CarteiraCobrancaId = CarteiraCobrancaId });
            // On failure the list keeps its previous contents.
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            // A null payload or a null list becomes an empty sequence, so the markup never sees
            // null.
            Webhooks = response.Data?.webhooks ?? Enumerable.Empty<WebhookListItemResponse>();
            // The render is requested explicitly because this runs from OnAfterRenderAsync, whose
            // completion does not trigger another render.
            StateHasChanged();
        }
        catch (Exception e)
        {
            await toast.ShowError(e.Message);
        }
        finally
        {
            // Runs on every exit path, including the early return on failure.
            loadingDialog.Close();
        }
    }

    private async Task RemoverWebhook(WebhookListItemResponse item)
    {
        try
        {
            loadingDialog.Open($"Removendo webhook...");
            // The webhook to remove is identified by its chave together with the
            // CarteiraCobrancaId.
            var response = await carteiraManager.RemoveWebhookAsync(new RemoveWebhookCommand { CarteiraCobrancaId = CarteiraCobrancaId, Chave = item.chave });
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            // Falls back to a fixed message when the server sends no message.
            await toast.ShowSuccess(response.Messages.FirstOrDefault() ?? "Webhook removido com sucesso.");

            // The list is fetched again from the server rather than edited locally, so it shows
            // what the server now holds.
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
