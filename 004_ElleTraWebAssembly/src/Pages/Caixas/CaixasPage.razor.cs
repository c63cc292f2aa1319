/*
 * Code-behind for a Blazor page that lists cash-register accounts in a server-paged Radzen grid
 * and opens dialogs to create, edit or operate on the chosen one. The grid calls LoadData with
 * paging, filter and sort arguments, which go to the account manager, and the results fill Contas
 * and count. Each dialog returns a result, and a true bool triggers grid.Reload, which runs
 * LoadData again. Grid settings are kept in browser local storage: they are read once after the
 * first render and written whenever the Settings setter gets a different object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Features;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Pages.Contas;
using ContaPage = ElleTra.WebAssembly.Pages.Contas.ContaPage;


namespace ElleTra.WebAssembly.Pages.Caixas;

[Route("/caixas")]
public partial class CaixasPage
{
    private int itensPagina = 20;

    private bool esconderOpcoes = true;

    private bool configsOpen;

    private IList<ContaDto> CaixasSelecionados = new List<ContaDto>() ;

    private IEnumerable<Tuple<string, LogicalFilterOperator>> logicalFilterOperators =
        new List<Tuple<string, LogicalFilterOperator>>()
        {
            new("E", LogicalFilterOperator.And),
            new("OU", LogicalFilterOperator.Or)
        };
    /// <summary>
    /// Range(5, 100) yields 5 through 104, and keeping multiples of 5 leaves 5, 10, …, 100, which
    /// is 20 options, for example Texto "Mostrar 20" with Valor 20.
    /// </summary>
    private IEnumerable<ItemsPagina> itemsPaginas = Enumerable.Range(5, 100)
        .Where(x => x % 5 == 0)
        .Select(x => new ItemsPagina() { Texto = "Mostrar " + x.ToString(), Valor = x }).ToList();
    /// <summary>
    /// Keys are column titles mapped to their starting visibility, so "Data Cadastro" and "Saldo"
    /// begin hidden.
    /// </summary>
    private Dictionary<string, bool> colunasVisiveis = new()
    {
        { "Id", true },
        { "Descrição", true },
        { "Data Cadastro", false },
        { "Saldo", false },
        { "Estado", true },
    };
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }
    [Inject] public ILocalStorageService storage { get; set; }
    [Inject] public IContaManager contaManager { get; set; }
    [CascadingParameter] public LoadingDialog loadingDialog { get; set; }
    private LoadingDialog loading { get; set; }
    [CascadingParameter] public Task<AuthenticationState> AuthStateTask { get; set; }

    private async Task AdicionarConta()
    {
        // ContaId 0 and TipoNova are passed as dialog parameters to ContaPage, and the reload runs
        // only when the dialog closes with true.
        object result = await radzenDialog.OpenAsync<ContaPage>("Novo Caixa",
            new Dictionary<string, object> { { "ContaId", 0 }, { "TipoNova", TipoConta.CaixaLocal } },
            UiConfigs.DialogOptions);
        // A result that is not a bool, such as null, skips the reload.
        if (result is bool)
        {
            bool recarregar = (bool)result;
            if (recarregar)
            {
                await grid.Reload();
            }
        }
    }

    private async Task EditarConta()
    {
        // Only the first entry in the selection is edited.
        if (CaixasSelecionados != null && CaixasSelecionados[0] != null)
        {
            object result = await radzenDialog.OpenAsync<ContaPage>("Editar Caixa " + CaixasSelecionados[0].Descricao,
                new Dictionary<string, object> { { "ContaId", CaixasSelecionados[0].Id } },
                UiConfigs.DialogOptions);
            if (result is bool)
            {
                bool recarregar = (bool)result;
                if (recarregar)
                {
                    await grid.Reload();
                }
            }
        }
    }

    /// <summary>
    /// The item value is an operation code: "1" closes, "2" opens, "3" bleeds, "5" raises change
    /// and "6" lowers change. Any other value leaves the title empty but still opens the dialog
    /// with that code.
    /// </summary>
    private async Task SelecaoClick(RadzenSplitButtonItem item, string text)
    {
        if (item != null && item.Value != null && CaixasSelecionados[0] != null)
        {
            string titulo = "";
            if (item.Value == "1")
            {
                titulo = "Fechar caixa: " + CaixasSelecionados[0].Descricao;
            }
            if (item.Value == "2")
            {
                titulo = "Abrir caixa: " + CaixasSelecionados[0].Descricao;
            }
            if (item.Value == "3")
            {
                titulo = "Sangrar caixa: " + CaixasSelecionados[0].Descricao;
            }
            if (item.Value == "5")
            {
                titulo = "Aumentar Troco do caixa: " + CaixasSelecionados[0].Descricao;
            }
            if (item.Value == "6")
            {
                titulo = "Diminuir Troco do caixa: " + CaixasSelecionados[0].Descricao;
            }
            // The dialog receives the first selected caixa and the raw operation code string.
            object result = await radzenDialog.OpenAsync<ManipularCaixaDialog>(titulo,
                new Dictionary<string, object> { { "Caixa", CaixasSelecionados[0] }, {"Operacao", item.Value } },
                UiConfigs.DialogOptions);
            if (result is bool)
            {
                bool recarregar = (bool)result;
                if (recarregar)
                {
                    await grid.Reload();
                }
            }
        }
    }

    Radzen.Blazor.RadzenDataGrid<ElleTra.Application.Models.DTOs.ContaDto> grid;
    private bool isLoading = false;
    private AuthenticationState AuthState;

    private DataGridSettings _settings;
    /// <summary>
    /// The setter compares by reference, so only a different object starts a save.
    /// </summary>
    public DataGridSettings Settings
    {
        get
        {
            return _settings;
        }
        set
        {
            if (_settings != value)
            {
                _settings = value;
                // The save is dispatched without being awaited, so the setter returns before the
                // storage write ends.
                InvokeAsync(SaveStateAsync);
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Stored settings are read only once, after the first render. StateHasChanged then
        // re-renders so the grid picks up the restored settings.
        if (firstRender)
        {
            await LoadStateAsync();
            StateHasChanged();
        }
    }

    protected override async Task OnInitializedAsync()
    {
       
        AuthState = await AuthStateTask;
        await base.OnInitializedAsync();
    }


    IEnumerable<ContaDto> Contas;
    int count;
    /// <summary>
    /// Grid paging becomes Skip and Take, so page 3 at 20 rows gives Skip 40 and Take 20. A failed
    /// result shows a warning and keeps the previous Contas and count, and an exception shows an
    /// error toast.
    /// </summary>
    async Task LoadData(LoadDataArgs args)
    {
        try
        {
            var result = await contaManager.ObterCaixasPaginadosAsync(new BasePagedQuery()
            {
                Skip = args.Skip,
                Take = args.Top,
                Busca = args.Filter,
                Ordenacao = args.OrderBy
            });

            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }

            // count is the total across all pages, which the grid uses for its pager, while Contas
            // holds only the current page.
            count = result.Data.Total;
            Contas = result.Data.Itens;

            StateHasChanged();
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    async Task RowClick(DataGridRowMouseEventArgs<ContaDto> args)
    {
        // Clicking a row replaces the selection with that row and opens the edit dialog at once.
        CaixasSelecionados = new List<ContaDto>() { args.Data };
        await EditarConta();
    }

    FilterMode modoFiltro = FilterMode.Simple;
    LogicalFilterOperator logicalFilterOperatorsSelected;

    RadzenButton btnConfigs;
    Radzen.Blazor.RadzenPopup popConfigs;

    async Task ToggleCongifs()
    {
        await popConfigs.ToggleAsync(btnConfigs.Element);
    }

    #region Métodos relacionado ao localstorage

    async Task SaveStateAsync()
    {
        await Task.CompletedTask;
        // The storage key is this.ToString(); without an override that is the full type name, so
        // every instance of this page shares one entry.
        await storage.SetItemAsync(this.ToString(), Settings);
    }

    async Task LoadStateAsync()
    {
        await Task.CompletedTask;
        bool exist = await storage.ContainKeyAsync(this.ToString());
        if (exist)
        {
            // Assigning _settings directly bypasses the setter, so restoring does not trigger
            // another save. If the key is absent, _settings stays null.
            var settings = await storage.GetItemAsync<DataGridSettings>(this.ToString());
            _settings = settings;
        }
    }

    #endregion

    /// <summary>
    /// One page-size choice: Valor is the row count and Texto is its label.
    /// </summary>
    private class ItemsPagina
    {
        public int Valor { get; set; }
        public string Texto { get; set; }
    }
}
