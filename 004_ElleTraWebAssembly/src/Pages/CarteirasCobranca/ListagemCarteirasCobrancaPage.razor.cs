/*
 * Blazor page that lists billing portfolios in a Radzen data grid with server-side paging, and
 * adds, edits and deletes them through dialogs. The grid hands its paging, sorting and filter
 * state to LoadData, which sends a paginated query to the manager and stores the returned page in
 * lista and the total in Count. Selected rows are kept in carteirasSelecionadas, and editing and
 * deleting act on its first entry. Grid settings are kept in browser localStorage under the key
 * from ToString(): they are read during initialization, given to the grid through LoadSettings,
 * and saved whenever the DataGridSettings property receives a different value.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;
using ElleTra.WebAssembly.Pages.CarteirasCobranca;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Pages.CarteirasCobranca
{
    [Route("/carteiras-cobranca")]
    public partial class ListagemCarteirasCobrancaPage : ComponentBase
    {
        [Inject] IJSRuntime js { get; set; } = null!;
        [Inject] private DialogService radzenDialog { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        [Inject] private IToastNotification toast { get; set; } = null!;
        [Inject] public ICarteiraCobrancaManager carteiraManager { get; set; } = null!;


        private LoadingDialog loadingDialog = null!;

        /// <summary>
        /// Default page size, replaced by the saved PageSize when LoadGridSettings finds one; for
        /// example, a saved 50 gives 50.
        /// </summary>
        private int itensPagina = 20;
        private bool configsOpen = false;
        /// <summary>
        /// Total number of matching records reported by the server, as opposed to lista, which
        /// holds only the current page.
        /// </summary>
        private int Count = 0;

        RadzenDataGrid<CarteiraCobrancaDto?> grid = null!;
        DataGridSettings? dataGridSettings;

        IList<CarteiraCobrancaDto>? carteirasSelecionadas;
        List<CarteiraCobrancaDto>? lista;
        RadzenPopup configsPopup = null!;


        DataGridSettings? DataGridSettings
        {
            get
            {
                return dataGridSettings;
            }
            set
            {
                // The save runs only when the new value differs from the stored one; it is started
                // without being awaited so the setter stays synchronous.
                if (dataGridSettings != value)
                {
                    dataGridSettings = value;
                    _ = InvokeAsync(SaveGridSettings);
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Settings are read during initialization so that LoadSettings can hand them to the
            // grid and itensPagina reflects the saved size.
            await LoadGridSettings();
        }


        private async Task LoadData(LoadDataArgs args)
        {
            // Skip and Top carry the grid's page window; for example, page 3 at 20 rows gives Skip
            // 40 and Take 20. Column filters are joined with the grid's logical operator.
            var request = new CarteirasCobrancaPaginadasQuery()
            {
                Ordenacao = args.OrderBy,
                Busca = args.FiltersString(grid.LogicalFilterOperator),
                Skip = args.Skip,
                Take = args.Top
            };

            var response = await carteiraManager.GetCaretirasCobrancaPaginadasAsync(request);
            if (!response.Succeeded)
            {
                // Each error message becomes its own toast, and lista and Count keep their
                // previous values.
                response.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }

            if (response.Succeeded)
            {
                lista = response.Data!.Itens.ToList();
                Count = response.Data.Total;
            }
        }

        async Task RowDoubleClick(DataGridRowMouseEventArgs<CarteiraCobrancaDto?> item)
        {
            // A double-click replaces any selection with just that row, so EditarCarteira opens
            // it.
            carteirasSelecionadas = new List<CarteiraCobrancaDto?> { item.Data };
            await EditarCarteira();
        }

        /// <summary>
        /// Toggles a row in the selection. On the first call it creates the list with that row and
        /// also selects it in the grid.
        /// </summary>
        void CheckTipoInstalacaoChange(CarteiraCobrancaDto? cliente)
        {

            if (carteirasSelecionadas == null)
            {
                carteirasSelecionadas = [cliente];
                _ = grid.SelectRow(cliente!);
                return;
            }

            // Matching uses Id, so a row object from a later reload still finds its earlier entry.
            if (carteirasSelecionadas.Any(x => x!.Id == cliente!.Id))
            {
                carteirasSelecionadas.Remove(carteirasSelecionadas.FirstOrDefault(x => x!.Id == cliente!.Id));
            }
            else
            {
                carteirasSelecionadas.Add(cliente!);
            }
        }

        async Task AdicionarCarteira()
        {
            var result = await radzenDialog!.OpenAsync<CarteiraCobrancaPage>("Nova Caretira de Cobrança", null, UiConfigs.DialogOptions);

            // Only a true result refreshes the grid; a dialog closed without a bool leaves the
            // grid unchanged.
            if (result is bool)
            {
                bool? refreshGridView = (bool?)result;
                if (refreshGridView == true)
                {
                    await grid.RefreshDataAsync();
                }
            }
        }

        async Task EditarCarteira()
        {
            // Only the first selected item is edited, and any others are ignored.
            if (carteirasSelecionadas != null && carteirasSelecionadas[0] is not null)
            {
                var parameters = new Dictionary<string, object>
                                {
                                    { "CarteiraCobrancaId", carteirasSelecionadas[0]!.Id }
                                };

                var result = await radzenDialog!.OpenAsync<CarteiraCobrancaPage>($"Editar Carteira Cobrança: {carteirasSelecionadas[0]!.Nome}", parameters, UiConfigs.DialogOptions);

                if (result is bool)
                {
                    bool? refreshGridView = (bool?)result;
                    if (refreshGridView == true)
                    {
                        await grid.RefreshDataAsync();
                    }
                }
            }
        }

        async Task ExcluirCarteira()
        {
            // The loading dialog stays open during the confirmation and is closed in finally on
            // every path, including the early return on failure.
            loadingDialog.Open();
            try
            {
                if (carteirasSelecionadas != null && carteirasSelecionadas[0] is not null)
                {
                    string mensagemConfirmacao = $"A carteira não poderá mais ser utilizada, porém todas as trasações originadas da mesma serão mantidas. " +
                                                $"Tem certeza que deseja prosseguir?";

                    bool? confirmacao = await radzenDialog.Confirm(mensagemConfirmacao, "Confirma exclusão?", new ConfirmOptions { OkButtonText = "Sim", CancelButtonText = "Não" });

                    // A dismissed dialog (null) or a "Não" answer (false) cancels the deletion.
                    if (confirmacao != null && confirmacao == true)
                    {

                        var result = await carteiraManager.ExcluirAsync(carteirasSelecionadas[0]!.Id);
                        if (!result.Succeeded)
                        {
                            result.Messages.ForEach(async msg => await toast.ShowError(msg));
                            return;
                        }

                        // The selection is cleared so the deleted record can no longer be edited
                        // or deleted again.
                        carteirasSelecionadas = null;
                        await grid.RefreshDataAsync();

                    }

                }
                else
                {
                    await toast.ShowWarning("Nenhum devoto selecionado.");
                }
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
            finally
            {
                loadingDialog.Close();
            }

        }

        private async Task SaveGridSettings()
        {
            if (DataGridSettings is not null)
            {
                // Filter values are cleared on the live settings object before serializing, so
                // saved settings never restore filters.
                foreach (var col in DataGridSettings.Columns!)
                {
                    col.FilterValue = null;
                    col.CustomFilterExpression = null;
                }
                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
            }
        }

        private async Task LoadGridSettings()
        {
            Console.WriteLine($"ListagemClientesPage.razor.cs=" + this.ToString());
            var dataSettings = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());
            // Both a missing key and the literal text "null" count as no saved settings.
            if (!string.IsNullOrEmpty(dataSettings) && dataSettings != "null")
            {
                // Assigning the backing field instead of the property keeps loading from
                // triggering an immediate save.
                dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(dataSettings);
                if (dataGridSettings!.PageSize != null)
                {
                    itensPagina = (int)dataGridSettings.PageSize;
                }
            }
        }

        void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            // Without loaded settings the grid keeps its own defaults.
            if (DataGridSettings is not null)
            {
                args.Settings = DataGridSettings;
            }
        }

        void ToggleConfigs()
        {
            // Flips the open state of the settings popup.
            configsOpen = !configsOpen;
        }
    }
}
