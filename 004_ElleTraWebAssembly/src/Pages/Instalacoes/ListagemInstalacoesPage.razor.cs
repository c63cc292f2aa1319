/*
 * Code-behind for a paged listing of installations in a Radzen data grid. The grid calls LoadData
 * with its paging, sort and filter state, which becomes a paged query for the installation
 * manager, and the returned page and total fill the grid. Selected rows are tracked in
 * tiposSelecionados, and edit and delete act only on its first entry. The add, edit and client
 * dialogs refresh the grid once they close. Grid layout is kept in browser localStorage under
 * this.ToString(): it is read once at initialization, handed to the grid through LoadSettings, and
 * written back whenever the DataGridSettings setter receives a different value.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Infra.Client.Services.Notifications;
using System.Text.Json;

namespace ElleTra.WebAssembly.Pages.Instalacoes
{
    [Route("/instalacoes")]
    public partial class ListagemInstalacoesPage
    {
        #region Injects
        [Inject]
        public IInstalacaoManager instalacaoManager { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }

        [Inject]
        private DialogService radzenDialog { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IToastNotification toast { get; set; }
        #endregion

        #region UI Components
        private LoadingDialog loadingDialog;

        Variant variant;

        bool configsOpen = false;

        int Count;
        /// <summary>
        /// Default page size, replaced by a saved PageSize when LoadGridSettings finds one.
        /// </summary>
        int itensPagina = 20;

        RadzenDataGrid<InstalacaoDto> grid;
        /// <summary>
        /// Null until the first checkbox change; edit and delete use only element 0.
        /// </summary>
        IList<InstalacaoDto>? tiposSelecionados;

        List<InstalacaoDto> lista;
        #endregion

        #region Grid settings

        RadzenButton btnOptions;
        Radzen.Blazor.RadzenPopup popOptions;

        private DataGridSettings dataGridSettings;
        /// <summary>
        /// Setting a value different from the stored one saves it through InvokeAsync, which is not
        /// awaited, so the save runs after the setter returns.
        /// </summary>
        private DataGridSettings DataGridSettings
        {
            get => dataGridSettings;
            set
            {
                if (dataGridSettings != value)
                {
                    dataGridSettings = value;
                    InvokeAsync(SaveGridSettings);
                }
            }
        }

        #endregion

        protected override async Task OnInitializedAsync()
        {
                await base.OnInitializedAsync();
                // Settings are read before the first render so itensPagina and DataGridSettings
                // are ready when the grid raises LoadSettings.
                await LoadGridSettings();
        }

        private async Task LoadData(LoadDataArgs args)
        {
            // The grid's filters are joined with its logical operator (and/or). For example, page
            // 3 at 20 rows per page gives Skip 40 and Take 20.
            var query = new BasePagedQuery
            {
                Ordenacao = args.OrderBy,
                Busca = args.FiltersString(grid.LogicalFilterOperator),
                Skip = args.Skip,
                Take = args.Top

            };

            var response = await instalacaoManager.ObterPaginadosAsync(query);
            if (!response.Succeeded)
            {
                // On failure each message becomes an error toast, and the previous lista and Count
                // stay shown.
                response.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }

            if (response.Succeeded)
            {
                lista = response.Data.Itens.ToList();
                Count = response.Data.Total;
            }
        }

        private async Task RowDoubleClick(InstalacaoDto item)
        {
            tiposSelecionados = new List<InstalacaoDto> { item };
            await EditarInstalacao();
        }

        /// <summary>
        /// The first call creates the list and selects the row in the grid. Later calls toggle
        /// membership by Id, not by reference, so a reloaded copy of the same row still matches.
        /// </summary>
        private void CheckTipoInstalacaoChange(InstalacaoDto cliente)
        {
            if (tiposSelecionados == null)
            {
                tiposSelecionados = new List<InstalacaoDto>() { cliente };
                _ = grid.SelectRow(cliente, true);
            }
            else
            {
                if (tiposSelecionados.Any(x => x.Id == cliente.Id))
                    tiposSelecionados.Remove(tiposSelecionados.FirstOrDefault(x => x.Id == cliente.Id)!);
                else
                    tiposSelecionados.Add(cliente);
            }
        }

        private async Task AdicionarInstalacao()
        {
            // The awaited dialog returns only when closed, so the refresh picks up any saved
            // changes.
            await radzenDialog.OpenAsync<InstalacaoPage>($"Novo TipoInstalacao", null, dOpt);
            await grid.RefreshDataAsync();
        }

        private async Task EditarInstalacao()
        {
            if (tiposSelecionados is not null && tiposSelecionados[0] is not null)
            {
                // The row's Id goes to the dialog as its InstalacaoId parameter.
                await radzenDialog.OpenAsync<InstalacaoPage>($"Editar Instalacao: {tiposSelecionados[0].NumeroInstalacao}", new Dictionary<string, object>() { { "InstalacaoId", tiposSelecionados[0].Id } }, dOpt);
                await grid.RefreshDataAsync();
            }
        }

        private async Task ExcluirInstalacao()
        {
            try
            {
                if (tiposSelecionados is not null && tiposSelecionados[0] is not null)
                {
                    var confirm = await radzenDialog.Confirm("As transações efetuadas vinculadas a essa instalação serão mantidas. Tem certeza que deseja prosseguir?", "Confirma exclusão?", new ConfirmOptions() { OkButtonText = "Sim", CancelButtonText = "Não" });
                    if (confirm == true)
                    {
                        // Opened only after confirmation. The finally block closes it on every
                        // path, including the early return on failure and the no-selection
                        // warning.
                        loadingDialog.Open();

                        var result = await instalacaoManager.ExcluirAsync(tiposSelecionados[0].Id);
                        if (!result.Succeeded)
                        {
                            result.Messages.ForEach(async msg => { await toast.ShowError(msg); });
                            return;
                        }

                        // Clears the selection so later edit or delete calls cannot target the
                        // removed row.
                        tiposSelecionados = null;
                        await grid.RefreshDataAsync();
                    }
                }
                else
                {
                    await toast.ShowWarning("Nenhuma instalação selecionada.");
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

        private async Task AbrirCliente(InstalacaoDto instalacao)
        {
            await radzenDialog.OpenAsync<Clientes.ClientePage>($"Editar Cliente: {instalacao.ClienteNome}", new Dictionary<string, object>() { { "ClienteId", instalacao.ClienteId } }, UiConfigs.DialogOptions);
            await grid.RefreshDataAsync();
        }

        #region Grid settings

        private async Task SaveGridSettings()
        {
            if (DataGridSettings is not null)
            {
                // Filter values are cleared on the live settings object before serializing, so the
                // stored layout carries no column filters.
                foreach (var col in DataGridSettings.Columns)
                {
                    col.FilterValue = null;
                    col.CustomFilterExpression = null;
                }

                // Unless ToString is overridden, it returns the full type name, so each page class
                // gets its own storage entry.
                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
            }
        }

        private async Task LoadGridSettings()
        {
            Console.WriteLine($"ListagemClientesPage.razor.cs={ToString()}");
            var settings = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());

            // A missing entry, an empty string and the literal "null" all leave the defaults in
            // place.
            if (!string.IsNullOrEmpty(settings) && settings != "null")
            {
                // Assigns the backing field, bypassing the setter, so loading does not immediately
                // save again.
                dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(settings);

                if (dataGridSettings.PageSize.HasValue)
                {
                    itensPagina = dataGridSettings.PageSize.Value;
                }
            }
        }

        private void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            if (DataGridSettings is not null)
            {
                // With nothing stored, args stays unchanged.
                args.Settings = DataGridSettings;
            }
        }

        private void ToggleConfigs()
        {
            // The popup is anchored to the options button; the toggle task is not awaited.
            popOptions.ToggleAsync(btnOptions.Element);
        }
        #endregion

        /// <summary>
        /// Shared by the add and edit dialogs; the client dialog uses UiConfigs.DialogOptions
        /// instead.
        /// </summary>
        DialogOptions dOpt = new DialogOptions() { Resizable = true, Draggable = true, Style = "min-width: 50vw;min-height: 60vh;" };
    }
}
