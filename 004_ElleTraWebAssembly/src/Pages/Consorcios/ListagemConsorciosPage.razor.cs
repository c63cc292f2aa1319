/*
 * Shows the list of consortium records at /consorcios in a Radzen data grid with server-side
 * paging, sorting and filtering. The grid calls LoadData, which turns its paging arguments into a
 * paged query for the consortium manager and stores the returned page and total. Row selection is
 * kept in tiposSelecionados, and Editar and Excluir act only on its first entry. Adding and
 * editing open ConsorcioPage in a dialog and refresh the grid when it closes with true. Grid
 * layout is saved to browser localStorage whenever DataGridSettings is set, and read back during
 * initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Radzen;
using ElleTra.Infra.Client.Managers.Consorcios; 
using System.Text.Json;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.Application.Models.DTOs;         
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Extensions;

namespace ElleTra.WebAssembly.Pages.Consorcios
{
    [Route("/consorcios")]
    public partial class ListagemConsorciosPage : ComponentBase
    {
        #region Componentes
        private LoadingDialog loadingDialog;
        private Variant variant;
        private bool configsOpen;

        /// <summary>
        /// Holds the total reported by the last successful page request, not the number of rows in
        /// lista.
        /// </summary>
        private int Count = 0;
        /// <summary>
        /// Starts at 20 and is replaced by the saved PageSize when LoadGridSettings finds stored
        /// settings.
        /// </summary>
        private int itensPagina = 20;
        #endregion

        #region Injects

        [Inject]
        public IConsorcioManager consorcioManager { get; set; } = default!;

        #endregion

        #region EventCallbacks

        private RadzenDataGrid<ConsorcioDto> grid = default!;
        #endregion

        // JS
        [Inject]
        private IJSRuntime js { get; set; } = default!;

        // Dialogs & Navigation
        [Inject]
        private DialogService radzenDialog { get; set; } = default!;

        [Inject]
        private NavigationManager Navigation { get; set; } = default!;

        [Inject]
        private IToastNotification toast { get; set; } = default!;


        /// <summary>
        /// Stays null until a row is chosen and is set back to null after a successful delete.
        /// </summary>
        private IList<ConsorcioDto> tiposSelecionados;

        private List<ConsorcioDto>? lista;

        private RadzenButton btnOptions = default!;
        private Radzen.Blazor.RadzenPopup popOptions = default!;

        #region Atributos

        DataGridSettings dataGridSettings = default!;
        /// <summary>
        /// The setter compares references, so only assigning a different instance saves; the save
        /// is queued through InvokeAsync and not awaited.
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

        /// <summary>
        /// The add and edit dialogs share these options.
        /// </summary>
        private DialogOptions dOpt = new DialogOptions()
        {
            Resizable = true,
            Draggable = true,
            Style = "min-width: 50vw;min-height: 60vh;"
        };

        #endregion

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Stored settings are read before the first render, so itensPagina and the settings
            // are ready when the grid raises LoadSettings.
            await LoadGridSettings();
        }
        private async Task LoadData(LoadDataArgs args)
        {
             
            // Copies the grid's sort expression, its filters joined with the grid's logical
            // operator, and its window; for example, page 3 at 20 per page gives Skip 40 and Take
            // 20.
            var request = new Application.Features.BasePagedQuery()
            {
                Ordenacao = args.OrderBy,
                Busca = args.FiltersString(grid.LogicalFilterOperator),
                Skip = args.Skip,
                Take = args.Top,
            };

            var response = await consorcioManager.ObterPaginadosAsync(request);

            // On failure each message is shown as a toast, and lista and Count keep their earlier
            // values.
            if (!response.Succeeded)
            {
                response.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }

            if (response.Succeeded)
            {
                lista = response.Data.Itens.ToList();
                this.Count = response.Data.Total;
            }
        }

        private async Task RowDoubleClick(ConsorcioDto item)
        {
            // A double-click replaces any existing selection with just this row before opening the
            // editor.
            tiposSelecionados = new List<ConsorcioDto> { item };
            await Editar();
        }

        /// <summary>
        /// Toggles the record in the selection by Id. The first call creates the list and also
        /// selects the row in the grid. Later calls only add to or remove from the list.
        /// </summary>
        private void CheckTipoInstalacaoChange(ConsorcioDto cliente)
        {
            if (tiposSelecionados == null)
            {
                tiposSelecionados = new List<ConsorcioDto> { cliente };
                _ = grid.SelectRow(cliente, true);
            }
            else
            {
                if (tiposSelecionados.Any(x => x.Id == cliente.Id))
                {
                    // Removes the first entry whose Id matches, even when it is a different object
                    // instance.
                    tiposSelecionados.Remove(tiposSelecionados.FirstOrDefault(x => x.Id == cliente.Id));
                }
                else
                {
                    tiposSelecionados.Add(cliente);
                }
            }
        }

        private async Task Adicionar()
        {
            var result = await radzenDialog.OpenAsync<ConsorcioPage>("Novo Consórcio", null, dOpt);

            // The grid is refreshed only when the dialog returns the bool true. Any other result
            // leaves the grid unchanged.
            if (result is bool)
            {
                bool fechar = (bool)result;
                if (fechar)
                {
                    await grid.RefreshDataAsync();
                }
            }
        }

        private async Task Editar()
        {

            if (tiposSelecionados != null && tiposSelecionados[0] != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // The edit dialog receives the record's Id as its ConsorcioId parameter.
                parameters.Add("ConsorcioId", tiposSelecionados[0].Id);

                var result = await radzenDialog.OpenAsync<ConsorcioPage>($"Editar Consórcio: {tiposSelecionados[0].Nome}", parameters, dOpt);

                if (result is bool)
                {
                    bool fechar = (bool)result;
                    if (fechar)
                    {
                        await grid.RefreshDataAsync();
                    }
                }
            }
        }

        private async Task Excluir()
        {
            try
            {
                // Only the first selected item is deleted.
                if (tiposSelecionados != null && tiposSelecionados[0] != null)
                {
                    var confirm = await radzenDialog!.Confirm($"As transações efetuadas vinculadas a essa instalação serão mantidas. Tem certeza que deseja prosseguir?", $"Confirma exclusão?", new ConfirmOptions()
                    {
                        OkButtonText = "Sim",
                        CancelButtonText = "Não"
                    });
                    if (confirm == true)
                    {
                        // The finally block closes this loading dialog on every path out of the
                        // try.
                        loadingDialog.Open();
                        var response = await consorcioManager.ExcluirAsync(tiposSelecionados[0].Id);

                        if (!response.Succeeded)
                        {
                            response.Messages.ForEach(async (msg) => await toast.ShowError(msg));
                            return;
                        }

                        // Clearing the selection keeps later edits or deletes from targeting the
                        // removed record.
                        tiposSelecionados = null;
                        await grid.RefreshDataAsync();
                    }
                }
                else
                {
                    await toast.ShowWarning($"Nenhuma instalação selecionada.");
                }
            }
            catch(Exception ex)
            {
                // Any exception thrown during confirmation or deletion is shown to the user as a
                // toast.
                await toast.ShowError(ex.Message);
            }
            finally
            {
                loadingDialog.Close();
            }
        }

        #region Datagrid

        /// <summary>
        /// Clears column filters on the live settings object before saving, so the stored copy
        /// keeps layout, sort and page size but no filter values.
        /// </summary>
        private async Task SaveGridSettings()
        {
            if (DataGridSettings != null)
            {
                foreach (var column in DataGridSettings.Columns)
                {
                    column.FilterValue = null;
                    column.CustomFilterExpression = null;
                }

                // The key is this.ToString(), which without an override is the page's full type
                // name.
                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
            }
        }

        private async Task LoadGridSettings()
        {
            Console.WriteLine("ListagemClientesPage.razor.cs="+this.ToString());
            var result = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());
            // The literal "null" is checked because serializing a null value stores that text.
            if (!string.IsNullOrEmpty(result) && result != "null")
            {
                // Assigning the backing field instead of the property avoids the setter writing
                // the same settings straight back.
                dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(result);

                if (dataGridSettings.PageSize.HasValue)
                {
                    itensPagina = dataGridSettings.PageSize.Value;
                }
            }
        }

        /// <summary>
        /// The grid uses these settings when they were loaded, and otherwise keeps its defaults.
        /// </summary>
        private void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            if (DataGridSettings != null)
            {
                args.Settings = DataGridSettings;
            }
        }

        private void ToggleConfigs()
        {
            // Opens or closes the options popup anchored to the button; the returned task is not
            // awaited.
            popOptions.ToggleAsync(btnOptions.Element);
        }
        #endregion
    }
}
