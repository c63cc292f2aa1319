/*
 * Drives a paged, filterable grid of installation types: each grid load builds a paginated query
 * and fills the rows and total count from the manager's response. Create, edit and delete go
 * through dialogs and refresh the grid only after a confirmed success. Row selection is kept in a
 * shared list that editing and deletion read from its first element. Grid layout settings are
 * stored in browser local storage under the page's ToString() value, read once at initialization
 * and written back whenever a different settings object is assigned.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Features.TiposInstalacao.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Common;
using ElleTra.Infra.Client.Managers.TiposInstalacao;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;
using System.Text.Json;

namespace ElleTra.WebAssembly.Pages.TiposInstalacao
{
    [Route("/tipos-instalacao")]
    public partial class ListagemTiposInstalacaoPage
    {
        #region Servicos

        [Inject]
        private IJSRuntime js { get; set; }

        [Inject]
        private DialogService radzenDialog { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IToastNotification toast { get; set; }

        [Inject]
        public ITipoInstalacaoManager tipoInstalacaoManager { get; set; }

        #endregion Servicos

        private LoadingDialog loadingDialog;

        private Variant variant;

        /// <summary>
        /// Default page size, overwritten at initialization when stored settings carry a PageSize.
        /// </summary>
        private int itensPagina = 20;

        bool configsOpen = false;
        /// <summary>
        /// Total record count reported by the server, used by the grid for paging rather than the
        /// size of the current page.
        /// </summary>
        int Count;

        RadzenDataGrid<TipoInstalacaoDto> grid;
        /// <summary>
        /// Null until the first row is checked; edit and delete act only on element zero.
        /// </summary>
        IList<TipoInstalacaoDto> tiposSelecionados;

        List<TipoInstalacaoDto> lista;

        RadzenButton btnOptions;
        Radzen.Blazor.RadzenPopup popOptions;

        private DataGridSettings dataGridSettings;
        /// <summary>
        /// The setter saves only when a different reference is assigned, so reassigning the same
        /// object does not write to storage; the save is queued through InvokeAsync and not
        /// awaited.
        /// </summary>
        private DataGridSettings DataGridSettings
        {
            get
            {
                return dataGridSettings;
            }
            set
            {
                if (dataGridSettings != value)
                {
                    dataGridSettings = value;

                    InvokeAsync(SaveGridSettings);
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadGridSettings();
        }

        /// <summary>
        /// Translates the grid's load arguments into a server query, e.g. Skip 40 and Top 20
        /// fetches the third page of twenty. On failure each message is toasted and the previous
        /// rows and count stay in place.
        /// </summary>
        async Task LoadData(LoadDataArgs args)
        {
            var request = new TiposInstalacaoPaginadosQuery
            {
                Ordenacao = args.OrderBy,
                Busca = args.FiltersString(grid.LogicalFilterOperator),
                Skip = args.Skip,
                Take = args.Top
            };

            var response = await tipoInstalacaoManager.TiposInstalacaoPaginadasAsync(request);

            if (!response.Succeeded)
            {
                response.Messages.ForEach(async m =>
                {
                    await toast.ShowError(m);
                });
            }
            else
            {
                if (response.Succeeded)
                {
                    lista = response.Data.Itens.ToList();
                    Count = response.Data.Total;
                }
            }
        }

        async Task RowDoubleClick(TipoInstalacaoDto item)
        {
            // Replaces any existing selection so that editing targets exactly the double-clicked
            // row.
            tiposSelecionados = new List<TipoInstalacaoDto>() { item };
            await EditarTipoInstalacao();
        }

        /// <summary>
        /// Toggles a row's membership by Id rather than by reference, so a freshly loaded copy of
        /// the same record still matches and is removed.
        /// </summary>
        void CheckTipoInstalacaoChange(TipoInstalacaoDto cliente)
        {
            if (tiposSelecionados == null)
            {
                tiposSelecionados = new List<TipoInstalacaoDto>() { cliente };
                // The grid's SelectRow is not awaited, because this handler is synchronous.
                _ = grid.SelectRow(cliente, true);
            }
            else if (tiposSelecionados.Any(x => x.Id == cliente.Id))
            {
                tiposSelecionados.Remove(tiposSelecionados.FirstOrDefault(x => x.Id == cliente.Id));
            }
            else
            {
                tiposSelecionados.Add(cliente);
            }
        }

        async Task AdicionarTipoInstalacao()
        {
            var result = await radzenDialog.OpenAsync<TipoInstalacaoPage>("Novo TipoInstalacao", null, UiConfigs.DialogOptions);

            // Only a boolean true result triggers a refresh; closing the dialog without a result
            // leaves the grid untouched.
            if (result is bool)
            {
                bool b = (bool)result;
                if (b)
                {
                    await grid.RefreshDataAsync();
                }
            }
        }

        async Task EditarTipoInstalacao()
        {
            if (tiposSelecionados != null && tiposSelecionados[0] != null)
            {
                // The record Id is passed as the TipoInstalacaoId parameter so the dialog loads
                // that record for editing.
                var result = await radzenDialog.OpenAsync<TipoInstalacaoPage>("Editar TipoInstalacao: " + tiposSelecionados[0].Descricao, new Dictionary<string, object>{ { "TipoInstalacaoId", tiposSelecionados[0].Id } }, UiConfigs.DialogOptions);

                if (result is bool)
                {
                    bool b = (bool)result;
                    if (b)
                    {
                        await grid.RefreshDataAsync();
                    }
                }
            }
        }

        async Task ExcluirTipoInstalacao()
        {
            try
            {
                if (tiposSelecionados != null && tiposSelecionados[0] != null)
                {
                    var result = await radzenDialog.Confirm("As transações efetuadas vinculadas ao devoto serão mantidas, mas a associação, caso exista, será removida. Tem certeza que deseja prosseguir?", "Confirma exclusão?", new ConfirmOptions() { OkButtonText = "Sim", CancelButtonText = "Não" });

                    // Confirm yields a nullable bool, so dismissing the dialog counts the same as
                    // answering no.
                    if (result == true)
                    {
                        loadingDialog.Open();

                        var response = await tipoInstalacaoManager.ExcluirAsync(tiposSelecionados[0].Id);

                        if (!response.Succeeded)
                        {
                            response.Messages.ForEach(async msg =>
                            {
                                await toast.ShowError(msg);
                            });
                        }
                        else
                        {
                            // The selection is cleared because the deleted record no longer exists
                            // in the refreshed data.
                            tiposSelecionados = null;
                            await grid.RefreshDataAsync();
                        }
                    }
                }
                else
                {
                    await toast.ShowWarning("Nenhum devoto selecionado.");
                }
            }
            catch (Exception e)
            {
                await toast.ShowError(e.Message);
            }
            finally
            {
                // Runs on every path, including the warning and cancelled cases where the dialog
                // was never opened.
                loadingDialog.Close();
            }
        }

        private async Task SaveGridSettings()
        {
            if (DataGridSettings != null)
            {
                // reset current filters
                foreach (var c in DataGridSettings.Columns)
                {
                    c.FilterValue = null;
                    c.CustomFilterExpression = null;
                }

                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
            }
        }

        /// <summary>
        /// Hands the cached settings to the grid when it asks for them; with nothing cached the
        /// grid keeps its own defaults.
        /// </summary>
        private void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            if (DataGridSettings != null)
            {
                args.Settings = DataGridSettings;
            }
        }

        async Task LoadGridSettings()
        {
            System.Console.WriteLine("ListagemClientesPage.razor.cs=" + this.ToString());
            var str = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());

            // Both an empty result and the literal text "null" are treated as having no saved
            // settings.
            if (!String.IsNullOrEmpty(str) && str != "null")
            {
                // Writes the backing field directly so that loading does not go through the setter
                // and save the same settings again.
                dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(str);

                if (dataGridSettings.PageSize != null)
                {
                    itensPagina = (int)dataGridSettings.PageSize;
                }
            }
        }

        void ToggleConfigs()
        {
            // Opens or closes the options popup anchored to the button's element; the returned
            // task is not awaited.
            popOptions.ToggleAsync(btnOptions.Element);
        }
    }
}
