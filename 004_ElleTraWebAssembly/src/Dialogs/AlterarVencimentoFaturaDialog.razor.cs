/*
 * Lets the user move a title's due date. Parameter handling sets the earliest allowed date and
 * preselects it. AlterarVencimento sends the change through the title manager and reports the
 * result by toast. The dialog closes with true on success, or false on cancel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Features.Faturas.Commands;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs
{
    public partial class AlterarVencimentoFaturaDialog : ComponentBase
    {
        /// <summary>
        /// Must be set before AlterarVencimento runs, since that method opens and closes it without
        /// a null check.
        /// </summary>
        private LoadingDialog loadingDialog;

        [Inject]
        public ITituloManager tituloManager { get; set; }

        [Parameter]
        public TituloDto Titulo { get; set; }

        public DateOnly NovoVencimento { get; set; }
        public DateTime? DateMin { get; set; }

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            // The minimum is the day after the current due date, at midnight; for example, a due
            // date on the 10th gives a minimum of the 11th. It is null when Titulo or its due date
            // is null.
            DateMin = Titulo?.DataVencimento?.AddDays(1).ToDateTime(TimeOnly.MinValue);
            if (DateMin != null)
            {
                // Preselects the minimum so the picker starts on a valid date; with no minimum,
                // the previous value is kept.
                NovoVencimento = DateOnly.FromDateTime((DateTime)DateMin);
            }
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Returns void, so every failure is caught here, and the loading overlay is closed in
        /// finally on every path.
        /// </summary>
        private async void AlterarVencimento()
        {
            loadingDialog.Open("Alterando vencimento...");
            try
            {
                var response = await tituloManager.AlterarVencimentoAsync(new AlterarVencimentoCommand(Titulo.Id, NovoVencimento));

                if (!response.Succeeded)
                {
                    await toast.ShowError("Erro ao alterar vencimento da fatura. Erro: " + response.Messages?.ToString());
                    // Keeps the dialog open so the user can retry.
                    return;
                }

                await toast.ShowSuccess("Vencimento alterado com sucesso");
                radzenDialog.Close(true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                await toast.ShowError("Erro ao alterar vencimento da fatura. Erro: " + ex.Message);
            }
            finally
            {
                loadingDialog.Close();
            }
        }

        private void Cancelar()
        {
            radzenDialog.Close(false);
        }
    }
}
