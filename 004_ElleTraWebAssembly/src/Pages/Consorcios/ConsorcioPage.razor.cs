/*
 * Code of the dialog that adds or edits one consortium. On start it either takes the record from
 * the full list, when ConsorcioId is positive, or creates an empty DTO. Salvar sends the record
 * and, on success, closes the dialog with true. Sair closes it with false. Failed responses show a
 * warning toast and exceptions show an error toast; both leave the dialog open.
 */
using Radzen;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Consorcios;
using ElleTra.Infra.Client.Services.Notifications;
using Microsoft.AspNetCore.Components;

namespace ElleTra.WebAssembly.Pages.Consorcios
{
    /// <summary>
    /// Dialog that creates or edits one consortium; ListagemConsorciosPage opens it.
    /// </summary>
    public partial class ConsorcioPage
    {
        /// <summary>
        /// Stays null when the load fails or the id is not in the list.
        /// </summary>
        private ConsorcioDto Consorcio;
        Variant variant = Variant.Outlined;
        #region Parametros
        /// <summary>
        /// Zero or less means a new consortium.
        /// </summary>
        [Parameter] public int ConsorcioId { get; set; }

        #endregion

        #region Injects
        [Inject] public IConsorcioManager manager { get; set; }

        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private IToastNotification toast { get; set; }

        #endregion
        #region Lifecycle
        protected override async Task OnInitializedAsync()
        {
            // The manager reads consortia as a whole list, so the one being edited is taken from it.
            if (ConsorcioId > 0)
            {
                var response = await manager.ObterTodosAsync();
                if (!response.Succeeded)
                {
                    await toast.ShowWarning(response.Messages);
                    // Returns before base.OnInitializedAsync, leaving Consorcio null.
                    return;
                }

                // FirstOrDefault gives null when no consortium has this id.
                Consorcio = response.Data.FirstOrDefault(x => x.Id == ConsorcioId);
            }
            else
            {
                Consorcio = new ConsorcioDto();
            }

            await base.OnInitializedAsync();
        }
        #endregion
        #region Metodos
        private async Task Salvar()
        {
            try
            {
                var response = await manager.SalvarAsync(Consorcio);

                if (!response.Succeeded)
                {
                    await toast.ShowWarning(response.Messages);
                    return;
                }

                await toast.ShowSuccess("Consórcio salvo com sucesso!");
                // The true result tells whoever opened the dialog that a save took place.
                radzenDialog.Close(true);
            }
            catch (Exception e)
            {
                // Network or deserialization exceptions land here; the dialog stays open with the
                // user's input.
                await toast.ShowError(e.Message);
            }
        }

        private void Sair()
        {
            radzenDialog.Close(false);
        }
        #endregion
    }
}
