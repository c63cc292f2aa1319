/*
 * Shows clients in a Radzen data grid whose paging, ordering and filtering are done by the server,
 * and opens dialogs to add, edit and delete clients and to run extra actions. LoadData turns each
 * grid load request into a paginated query and fills lista and Count from the reply. The grid
 * layout is read from browser localStorage on first render, handed back to the grid through
 * LoadSettings, and saved again whenever the DataGridSettings setter receives a different value.
 * The current selection lives in clientesSelecionados, and edit, delete and the billing action use
 * only its first entry.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;

namespace ElleTra.WebAssembly.Pages.Clientes;
[Route("/")]
public partial class ListagemClientesPage
{
    [Inject] public IClienteManager clienteManager { get; set; }
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }

    private int Count;
    private bool configsOpen = false;
    private int itensPagina = 20;
    private LoadingDialog loadingDialog;
    [Inject] public Blazored.LocalStorage.ILocalStorageService storage { get; set; }
    private IEnumerable<ClienteDto>? lista;
    private RadzenDataGrid<ClienteDto> grid;
    private RadzenDataGrid<ContratoDto> gridContratos;

    private string chaveFiltro;
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Built from the component's ToString(), which is also the storage key for grid settings,
        // so both entries sit under related keys.
        chaveFiltro = this.ToString() + "_filtros";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs once; later renders do not reload stored settings over the user's changes.
        if (firstRender)
        {
            await LoadGridSettings();
        }
    }

    private IList<ClienteDto> clientesSelecionados;
    private Dictionary<string, object> valoresFiltros = new Dictionary<string, object>();
    DialogOptions dOpt = new DialogOptions() { Resizable = true, Draggable = true, Width = "100vw", Height = "100vh", Style = "min-width: 50vw;min-height: 60vh;" };
    async Task LoadData(LoadDataArgs args)
    {
        // Grid arguments map straight onto the query: with 20 rows per page, the third page
        // arrives as Skip 40 and Top 20. Column filters are joined using the grid's logical
        // operator.
        GetClientesPaginadosQuery  query= new GetClientesPaginadosQuery()
        {
            Ordenacao = args.OrderBy,
            Busca = args.FiltersString(grid.LogicalFilterOperator),
            Skip = args.Skip,
            Take = args.Top
        };

        var resp = await clienteManager.GetClientesPaginadosAsync(query);
        // On failure each message becomes an error toast and the previous rows and Count stay as
        // they were.
        if (!resp.Succeeded)
        {
            resp.Messages.ForEach(async m => await toast.ShowError(m));
            return;
        }
        if (resp.Succeeded)
        {
            lista = resp.Data.Itens.ToList();
            Count = resp.Data.Total;
        }
    }

    DataGridSettings? dataGridSettings;
    /// <summary>
    /// A save is scheduled only when a different value is assigned. LoadGridSettings writes the
    /// backing field directly, so restoring settings does not trigger a save.
    /// </summary>
    private DataGridSettings? DataGridSettings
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

    private async Task SaveGridSettings()
    {
        if (DataGridSettings != null)
        {
            // Filter values are blanked on the settings object before serialization, so the stored
            // layout carries no filters.
            foreach (var col in DataGridSettings.Columns)
            {
                col.FilterValue = null;
                col.CustomFilterExpression = null;
            }

            // The filter entry is written only when the dictionary has at least one entry;
            // otherwise any earlier stored value is left in place.
            if (valoresFiltros.Count > 0)
                await js.InvokeVoidAsync("window.localStorage.setItem", chaveFiltro, JsonSerializer.Serialize(valoresFiltros));

            await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
        }
    }

    async Task LoadGridSettings()
    {
        Console.WriteLine("ListagemClientesPage.razor.cs=" + this.ToString());
        var item = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());
        var itemFiltros = await js.InvokeAsync<string>("window.localStorage.getItem", chaveFiltro);
        // A stored literal "null" is treated the same as a missing entry.
        if (!string.IsNullOrEmpty(item) && item != "null")
        {
            dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(item);

            // Restores the saved page size; without one the default of 20 stays.
            if (dataGridSettings.PageSize != null)
            {
                itensPagina = (int)dataGridSettings.PageSize;
            }
        }
    }

    /// <summary>
    /// The grid asks for settings through this event; when none were loaded it keeps its own
    /// defaults.
    /// </summary>
    private void LoadSettings(DataGridLoadSettingsEventArgs args)
    {
        if (DataGridSettings != null)
        {
            args.Settings = DataGridSettings;
        }
    }
    /// <summary>
    /// Toggles a client in the selection. The first call creates the list and also selects the row
    /// in the grid. Later calls add the client, or remove it when one with the same Id is already
    /// there.
    /// </summary>
    private void CheckClienteChange(ClienteDto cliente)
    {
        if (clientesSelecionados == null)
        {
            clientesSelecionados = new List<ClienteDto>() { cliente };
            _ = grid.SelectRow(cliente);
        }
        else
        {
            if (clientesSelecionados.Any(x => x.Id == cliente.Id))
            {
                clientesSelecionados.Remove(clientesSelecionados.FirstOrDefault(x => x.Id == cliente.Id));
            }
            else
            {
                clientesSelecionados.Add(cliente);
            }
        }
    }
    /// <summary>
    /// Double-clicking replaces the whole selection with that row, so EditarCliente opens it.
    /// </summary>
    private async Task RowDoubleClick(ClienteDto item)
    {
        clientesSelecionados = new List<ClienteDto>() { item };
        await EditarCliente();
    }
    private async Task AdicionarCliente()
    {
        // The grid is refreshed only when the dialog returns a bool. Any other result leaves the
        // grid as it was.
        object result = await radzenDialog.OpenAsync<ClientePage>($"Novo Cliente", new Dictionary<string, object>(), dOpt);
        if (result is bool)
        {
            var resultBool = (bool)result;
            await grid.RefreshDataAsync();
        }
    }

    private async Task EditarCliente()
    {
        if (clientesSelecionados != null && clientesSelecionados[0] != null)
        {
            // The first selected client's Id is passed to the dialog as the ClienteId parameter.
            object result = await radzenDialog.OpenAsync<ClientePage>($"Editar Cliente: {clientesSelecionados[0].Nome}", new Dictionary<string, object>() { { "ClienteId", clientesSelecionados[0].Id } }, dOpt);
            if (result is bool)
            {
                var resultBool = (bool)result;


                await grid.RefreshDataAsync();
            }
        }
    }

    private async Task ExcluirCliente()
    {
        // The loading dialog opens before the confirmation prompt. The finally block closes it on
        // every path, including the early return after a failed delete.
        loadingDialog.Open();

        try
        {

            if (clientesSelecionados != null && clientesSelecionados[0] != null)
            {
                bool? result = await radzenDialog.Confirm("As transações efetuadas vinculadas ao cliente serão mantidas. Tem certeza que deseja prosseguir?", "Confirma exclusão?", new ConfirmOptions()
                {
                    OkButtonText = "Sim",
                    CancelButtonText = "Não"
                });

                if (result == true)
                {
                    // Only the first selected client is deleted. After success the selection is
                    // cleared so later actions cannot target the removed record.
                    var response = await clienteManager.ExcluirAsync(clientesSelecionados[0].Id);
                    if (!response.Succeeded)
                    {
                        await toast.ShowWarning(response.Messages);
                        return;
                    }

                    await toast.ShowSuccess("Cliente excluido com sucesso");
                    clientesSelecionados = null;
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


    async Task MaisClick(RadzenSplitButtonItem item)
    {
        // Every action needs at least one selected client; otherwise the click does nothing.
        if (clientesSelecionados == null || clientesSelecionados.Count < 1)
        {
            return;
        }

        if (item.Value.Equals(UiConfigs.OpcoesCliente.GerarEtiquetas))
        {
            await toast.ShowInfo("Disponível em breve!");
        }
        else if (item.Value.Equals(UiConfigs.OpcoesCliente.GerarBoleto))
        {
            await GerarBoleto();
        }
        else if (item.Value.Equals(UiConfigs.OpcoesCliente.ExportarXlsx))
        {
            await toast.ShowInfo("Disponível em breve!");
        }
        else
        {
            await toast.ShowInfo("Opção não implementada.");
        }
    }

    async Task GerarBoleto()
    {
        if (clientesSelecionados != null && clientesSelecionados.Count > 0)
        {
            // Only the first selected client's Id is sent to the invoice dialog.
            await radzenDialog.OpenAsync<EmitirFaturaInstalacaoDialog>($"Gerar Fatura", new Dictionary<string, object> { { "ClienteId", clientesSelecionados.Select(x => x.Id).FirstOrDefault() } }
                        , new DialogOptions { Height = "100vh", Width = "100vw" });
        }
    }

    private async Task OnDataFilterChange(RadzenDataGridColumn<ClienteDto> column)
    {
        // With no date chosen, the custom expression is cleared and the method returns without
        // refreshing. Otherwise it builds an expression comparing the column's property with
        // DateOnly.Parse of the chosen date, then reloads the grid.
        if (dataNascFiltroText == null)
        {
            await column.SetCustomFilterExpressionAsync($"");
            return;
        }
        else
        {
            await column.SetCustomFilterExpressionAsync($"{column.FilterProperty} == DateOnly.Parse(\"{dataNascFiltroText}\")");
        }
        await grid.RefreshDataAsync();
    }
    DateOnly? dataNascFiltroText { get; set; }
    void Filter(DataGridColumnFilterEventArgs<ClienteDto> args)
    {
        if (args.Column.Property == "CpfCnpj")
        {
            // For the CpfCnpj column the typed value goes through SoNumeros before it is used as
            // the filter value. Other columns keep the value as typed.
            args.Column.FilterValue = args.FilterValue?.ToString().SoNumeros();
        }
    }

    RadzenButton btnConfig; // Your Button component
    RadzenPopup configPopup;

    void ToggleConfigs()
    {
        // The popup is anchored to the button's element. The returned task is not awaited.
        configPopup.ToggleAsync(btnConfig.Element);
    }
}
