/*
 * A Blazor page served at /recebimentos that lists receipts in a Radzen data grid, with paging,
 * sorting and filtering done through the data manager; all of its markup is built in code by
 * BuildRenderTree. The grid calls LoadData whenever it needs rows. LoadData adds the origin,
 * payment-mode and status choices kept in component fields to the grid's own filter text, asks
 * IRecebimentoManager for one page, and stores the rows, total count and sum that the column
 * footers read. The filter dropdowns write those fields and then refresh the grid, which runs
 * LoadData again. Grid settings are read from browser local storage during initialization and
 * written back each time the grid reports new settings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Recebimentos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using System.Linq.Dynamic.Core;
using Microsoft.CSharp;
using System.Net.Http.Json;
using ElleTra.Application.Features.Recebimentos;
using System.Text.Json;
using ElleTra.WebAssembly.Components;
using static System.Net.WebRequestMethods;
using Blazored.LocalStorage;

namespace ElleTra.WebAssembly.Pages.Recebimentos
{
    /// <summary>
    /// The class has no markup file body of its own, so any layout change belongs in the Layout
    /// region's BuildRenderTree and the render methods it calls.
    /// </summary>
    [Route("/recebimentos")]
    public class ListagemRecebimentosPage : ComponentBase
    {

        #region Campos

        [Inject]
        private IJSRuntime js { get; set; } = null!;

        /// <summary>
        /// Awaited once in OnInitializedAsync, so a cascading authentication state must exist above
        /// this page or initialization cannot finish.
        /// </summary>
        [CascadingParameter]
        public Task<AuthenticationState> AuthStateTask { get; set; } = null!;

        [Inject]
        private DialogService radzenDialog { get; set; } = null!;

        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        /// <summary>
        /// Sole source of grid rows; LoadData passes it the combined filter, ordering and paging
        /// window.
        /// </summary>
        [Inject]
        public IRecebimentoManager recebimentoManager { get; set; } = null!;

        [Inject]
        private IToastNotification toast { get; set; } = null!;


        /// <summary>
        /// Holds the persisted DataGridSettings under the key built from this.ToString() in
        /// LoadStateAsync and SaveStateAsync.
        /// </summary>
        [Inject]
        public ILocalStorageService storage { get; set; } = null!;

        private bool filtroDataCadastro = false;

        /// <summary>
        /// Controls the Visible attribute of the top 300px stack in BuildRenderTree; ToogleFiltro
        /// flips it.
        /// </summary>
        private bool mostrarFiltro = false;

        private bool configsOpen = false;

        /// <summary>
        /// Page size handed to the grid's PageSize and used as Take when the grid sends no Top. The
        /// configuration popup's dropdown changes it, with choices from itemsPaginas.
        /// </summary>
        private int itensPagina = 20;

        /// <summary>
        /// Total row count from the last successful page request; it drives the grid's pager
        /// through Count and appears in the Id column footer after "Q: ".
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Replaced only when the response carries Soma, so a response without it leaves the
        /// previous total in the Valor footer.
        /// </summary>
        private decimal sum = 0;


        /// <summary>
        /// One text/value pair per enum member, with the text from ToStringF. These are the origin
        /// dropdown's items, and OnInitializedAsync copies every value into filtroOrigens so every
        /// origin starts selected.
        /// </summary>
        private IEnumerable<TextoValor<OrigemRecebimento>> dadosFiltroOrigens = [.. Enum.GetValues(typeof(OrigemRecebimento)).ToDynamicArray<OrigemRecebimento>().Select(x => new TextoValor<OrigemRecebimento>(x.ToStringF(), x))];

        /// <summary>
        /// Same construction for payment modes; it feeds the ModoPagamento column's dropdown and
        /// the initial filtroModosPagamento.
        /// </summary>
        private IEnumerable<TextoValor<ModoPagamento>> dadosModosPagamento = [.. Enum.GetValues(typeof(ModoPagamento)).ToDynamicArray<ModoPagamento>().Select(x => new TextoValor<ModoPagamento>(x.ToStringF(), x))];

        /// <summary>
        /// Same construction for statuses; it feeds the Situacao column's dropdown and the initial
        /// filtroSituacoes.
        /// </summary>
        private IEnumerable<TextoValor<SituacaoRecebimento>> dadosSituacoes = [.. Enum.GetValues(typeof(SituacaoRecebimento)).ToDynamicArray<SituacaoRecebimento>().Select(x => new TextoValor<SituacaoRecebimento>(x.ToStringF(), x))];

        private DateTime? DataCadastroInicio = null;

        private DateTime? DataCadastroFim = null;

        private DateTimeOffset dataIni;

        private DateTimeOffset dataFim;

        /// <summary>
        /// Derived as the start of the day after DataPagamentoInicio. A start at 14:30 on some day
        /// gives midnight of the next day, and a null start gives null.
        /// </summary>
        private DateTime? DataPagamentoFim
        {
            get
            {
                return DataPagamentoInicio?.Date.AddDays(1);
            }
        }

        private DateTime? DataPagamentoInicio = null;

        private DataGridSettings _settings = null!;
        /// <summary>
        /// Two-way bound to the grid through Settings/SettingsChanged in RenderGrid; every
        /// assignment of a different instance starts a save to local storage.
        /// </summary>
        public DataGridSettings Settings
        {
            get => _settings;
            set
            {
                // Reference comparison: assigning the same instance again does not save. The save
                // is dispatched through InvokeAsync and is not awaited, so the setter returns
                // before storage is written.
                if (_settings != value)
                {
                    _settings = value;
                    InvokeAsync(SaveStateAsync);
                }
            }
        }

        private LoadingDialog? loading { get; set; }

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree and opened and closed
        /// around each LoadData request.
        /// </summary>
        private ElleTra.WebAssembly.Dialogs.LoadingDialog loadingDialog = null!;

        /// <summary>
        /// Captured in RenderGrid; the filter handlers call RefreshDataAsync on it so the grid asks
        /// LoadData for fresh rows.
        /// </summary>
        private RadzenDataGrid<RecebimentoDto> grid = null!;

        private bool isLoading = false;

        #endregion


        #region Data

        private bool esconderOpcoes = true;

        private AuthenticationState AuthState = null!;

        /// <summary>
        /// Rows of the current page, bound to the grid's Data; null until the first successful
        /// LoadData.
        /// </summary>
        private IEnumerable<RecebimentoDto> Recebimentos = null!;

        private IEnumerable<int> selectedIds = null!;

        private IEnumerable<int> recebimentosIds = null!;

        private IEnumerable<(int, string)> values = null!;

        /// <summary>
        /// Currently selected origins. LoadData turns them into an OR group; when the set is empty
        /// or null, LoadData adds no origin condition.
        /// </summary>
        private IEnumerable<OrigemRecebimento> filtroOrigens = null!;

        private IEnumerable<ModoPagamento> filtroModosPagamento = null!;

        private IEnumerable<SituacaoRecebimento> filtroSituacoes = null!;

        /// <summary>
        /// Bound to the grid's Value for single selection; a row double-click replaces it with a
        /// one-item list.
        /// </summary>
        private IList<RecebimentoDto> RecebimentosSelecionados = null!;


        /// <summary>
        /// Passed to the grid's FilterMode and changed from the select bar in the configuration
        /// popup.
        /// </summary>
        private FilterMode modoFiltro;

        /// <summary>
        /// Passed to the grid's LogicalFilterOperator, starting as And, and changed from the
        /// popup's E/OU select bar.
        /// </summary>
        private Radzen.LogicalFilterOperator logicalFilterOperatorsSelected = Radzen.LogicalFilterOperator.And;

        private IEnumerable<Tuple<string, Radzen.LogicalFilterOperator>> logicalFilterOperators = new List<Tuple<string, Radzen.LogicalFilterOperator>>
        {
            new Tuple<string, Radzen.LogicalFilterOperator>("E", Radzen.LogicalFilterOperator.And),
            new Tuple<string, Radzen.LogicalFilterOperator>("OU", Radzen.LogicalFilterOperator.Or),
        };

        /// <summary>
        /// Captured in RenderCabecalhoGrid; AbrirConfigGrid toggles it next to btnConfigs.
        /// </summary>
        private Radzen.Blazor.RadzenPopup popConfigs = null!;

        private RadzenButton btnConfigs = null!;

        #endregion


        #region Methods

        /// <summary>
        /// Runs before the first render. It resolves the authentication state, preselects every
        /// enum value in the three filter sets so the first LoadData restricts nothing by them, and
        /// loads saved grid settings so the grid first renders with them. ToList gives each filter
        /// field its own list, separate from the dropdown data.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            AuthState = await AuthStateTask;
            filtroOrigens = dadosFiltroOrigens.Select(x => x.Valor).ToList();
            filtroModosPagamento = dadosModosPagamento.Select(x => x.Valor).ToList();
            filtroSituacoes = dadosSituacoes.Select(x => x.Valor).ToList();

            await LoadStateAsync();

            await base.OnInitializedAsync();

        }

        /// <summary>
        /// On the first render only, it asks for one more render so that state changed during that
        /// first pass, such as captured references or loaded rows, is drawn again.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                StateHasChanged();
            }
        }


        /// <summary>
        /// Item type for the page-size dropdown, read through TextProperty "Texto" and
        /// ValueProperty "Valor".
        /// </summary>
        class ItemsPagina
        {
            public int Valor { get; set; }
            public string? Texto { get; set; }
        }

        /// <summary>
        /// Range(5, 100) yields 5 through 104, and the multiple-of-5 filter keeps 5, 10, … 100,
        /// giving twenty choices labeled "Mostrar 5" through "Mostrar 100".
        /// </summary>
        private IEnumerable<ItemsPagina> itemsPaginas = Enumerable.Range(5, 100)
            .Where(x => x % 5 == 0)
            .Select(x => new ItemsPagina()
            {
                Texto = $"Mostrar {x}",
                Valor = x
            }).ToList();


        async Task DateRangeChange()
        {
            Console.WriteLine(dataIni);
            Console.WriteLine(dataFim);
        }

        /// <summary>
        /// Called by the grid for every page, sort, filter or refresh. It mutates args.Filter in
        /// place, appending one parenthesized OR group per non-empty enum selection joined by
        /// &amp;&amp;. For example, a grid filter "Valor &gt; 10" with origins of integer values 0
        /// and 2 selected becomes "Valor &gt; 10 &amp;&amp; (Origem == 0 || Origem == 2)", followed
        /// by the mode and status groups. Enum values are written as integers, so the server-side
        /// expression must compare against integer fields.
        /// </summary>
        async Task LoadData(LoadDataArgs args)
        {
            try
            {
                // The finally block closes the dialog and clears isLoading on every path,
                // including the early return on failure and a thrown exception.
                isLoading = true;
                loadingDialog.Open();
                if (filtroOrigens != null && filtroOrigens.Any())
                {
                    // The separator is added only when text already exists, so the string never
                    // starts with &&. A null filter works too, because appending to null yields
                    // just the appended text.
                    if (!string.IsNullOrEmpty(args.Filter)) {  args.Filter += " && "; }

                    args.Filter += " (";
                    args.Filter += string.Join(" || ", filtroOrigens.Select(x => $"Origem == {(int)x}").ToList());
                    args.Filter += ")";
                }

                if (filtroModosPagamento != null && filtroModosPagamento.Any())
                {
                    if (!string.IsNullOrEmpty(args.Filter)) {  args.Filter += " && "; }

                    args.Filter += " (";
                    args.Filter += string.Join(" || ", filtroModosPagamento.Select(x => $"ModoPagamento == {(int)x}").ToList());
                    args.Filter += ")";
                }

                if (filtroSituacoes != null && filtroSituacoes.Any())
                {
                    if (!string.IsNullOrEmpty(args.Filter)) {  args.Filter += " && "; }

                    args.Filter += " (";
                    args.Filter += string.Join(" || ", filtroSituacoes.Select(x => $"Situacao == {(int)x}").ToList());
                    args.Filter += ")";
                }



                // Paging comes from the grid's Skip and Top, falling back to itensPagina. The
                // combined filter goes as Busca and the grid's sort text as Ordenacao.
                var result = await recebimentoManager.ObterPaginadosAsync(new BasePagedQuery
                {
                    Skip = args.Skip,
                    Take = args.Top ?? itensPagina,
                    Busca = args.Filter,
                    Ordenacao = args.OrderBy
                });

                // On failure the messages are shown as a warning and the previous rows, count and
                // sum stay on screen.
                if (!result.Succeeded)
                {
                    await toast.ShowWarning(result.Messages);
                    return;
                }

                count = result.Data.Total;

                if (result.Data.Soma.HasValue)
                {
                    sum = result.Data.Soma.Value;
                }

                Recebimentos = result.Data.Itens;

                // The grid's Data and Count attributes are read from fields during rendering, so a
                // re-render is needed for the new page to appear.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any exception is shown as an error toast; the rows and totals keep their
                // previous values.
                await toast.ShowError(ex.Message);
            }
            finally
            {
                loadingDialog.Close();
                isLoading = false;
            }
        }

        /// <summary>
        /// Filter callback for the Data Pagamento column's date-range picker. A period becomes a
        /// dynamic expression that is inclusive at both ends, with each bound written through its
        /// string form and parsed back by DateOnly.Parse, so that text must be parseable there. No
        /// period clears the expression. The column uses FilterOperator.Custom, so the grid applies
        /// this text as the column filter on the refresh that follows.
        /// </summary>
        void SetDataRecebimentoFilter(RadzenDataGridColumn<RecebimentoDto> col, PeriodoData? periodo)
        {
            if (periodo.HasValue)
                col.CustomFilterExpression = $"DataPagamento >= DateOnly.Parse(\"{periodo.Value.Inicio}\") && DataPagamento <= DateOnly.Parse(\"{periodo.Value.Fim}\")";
            else
                col.CustomFilterExpression = null!;

            grid.RefreshDataAsync();
        }


        /// <summary>
        /// Bound to the grid's Filter event; it only writes dataIni and dataFim to the console and
        /// does not change the query.
        /// </summary>
        async Task OnFilter(DataGridColumnFilterEventArgs<RecebimentoDto> f)
        {

            Console.WriteLine(dataIni);
            Console.WriteLine(dataFim);
        }

        /// <summary>
        /// Bound to RowDoubleClick; it replaces the selection with exactly the clicked row.
        /// </summary>
        async Task RowClick(DataGridRowMouseEventArgs<RecebimentoDto> d)
        {
            RecebimentosSelecionados = [d.Data];
        }


        /// <summary>
        /// Clears the first and second filter values of every column in Settings and re-renders.
        /// Settings must already hold a value, either from storage or from the grid. The three enum
        /// selections are kept, and no reload is requested here.
        /// </summary>
        async Task LimparFiltros()
        {
            foreach (var coluna in Settings.Columns)
            {
                coluna.FilterValue = null!;
                coluna.SecondFilterValue = null!;
            }

            StateHasChanged();
        }

        /// <summary>
        /// An empty item value does nothing; only the item whose value is "GerarRelatorio" opens
        /// the report dialog.
        /// </summary>
        async Task BtnRelatorioClick(RadzenSplitButtonItem item)
        {
            if (string.IsNullOrEmpty(item.Value))
                return;

            if (item.Value == "GerarRelatorio")
            {
                GerarRelatorio();
            }
        }

        async Task ToogleFiltro()
        {
            mostrarFiltro = !mostrarFiltro;
            StateHasChanged();
        }

        /// <summary>
        /// Opens the receipt report dialog with no parameters, using the shared dialog options from
        /// UiConfigs.
        /// </summary>
        async Task GerarRelatorio()
        {
            await radzenDialog.OpenAsync<RelatorioRecebimentoDialog>("Relatório de Recebimentos", null, UiConfigs.DialogOptions);
        }



        /// <summary>
        /// The storage key is this.ToString(); with object's ToString that is the type's full name,
        /// so every visit to this page shares one stored entry. The loaded value goes straight into
        /// _settings, bypassing the Settings setter, so loading does not immediately write the same
        /// settings back.
        /// </summary>
        async Task LoadStateAsync()
        {
            Console.WriteLine("LoadStateAsync");

            await Task.CompletedTask;

            if (await storage.ContainKeyAsync(this.ToString()!))
            {
                var result = await storage.GetItemAsync<DataGridSettings>(this.ToString()!);

                _settings = result!;
            }
        }

        /// <summary>
        /// Writes the current Settings under the same key that LoadStateAsync reads; the Settings
        /// setter triggers it.
        /// </summary>
        async Task SaveStateAsync()
        {
            Console.WriteLine("SaveStateAsync");

            await Task.CompletedTask;

            await storage.SetItemAsync(this.ToString()!, Settings);
        }

        /// <summary>
        /// Shows or hides the configuration popup anchored to the settings button's element; both
        /// references come from RenderCabecalhoGrid's captures.
        /// </summary>
        private void AbrirConfigGrid()
        {
            popConfigs.ToggleAsync(btnConfigs.Element);
        }


        #endregion


        #region Layout

        /// <summary>
        /// The page content sits inside AuthorizeView's ChildContent, so it renders only for an
        /// authorized user. The loading dialog is rendered outside that view and its reference is
        /// captured into loadingDialog. Sequence numbers restart inside each nested RenderFragment
        /// because each fragment has its own frame sequence; they must stay fixed literals for
        /// diffing to work.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(estado => pagina =>
            {
                pagina.OpenComponent<RadzenStack>(0);
                pagina.AddAttribute(1, "Orientation", Orientation.Vertical);
                pagina.AddAttribute(2, "Style", "height:100%; overflow:auto;background-color:white;");
                pagina.AddAttribute(3, "ChildContent", (RenderFragment)(conteudo =>
                {
                    // This stack has no child content; only its visibility follows mostrarFiltro.
                    conteudo.OpenComponent<RadzenStack>(0);
                    conteudo.AddAttribute(1, "Style", "height:300px; padding:6px;");
                    conteudo.AddAttribute(2, "Visible", mostrarFiltro);
                    conteudo.CloseComponent();

                    conteudo.OpenComponent<RadzenStack>(3);
                    conteudo.AddAttribute(4, "Style", "height:100%;");
                    conteudo.AddAttribute(5, "ChildContent", (RenderFragment)RenderGrid);
                    conteudo.CloseComponent();
                }));
                pagina.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<LoadingDialog>(2);
            builder.AddComponentReferenceCapture(3, referencia => loadingDialog = (LoadingDialog)referencia);
            builder.CloseComponent();
        }

        /// <summary>
        /// Configures the grid for data loaded per request: rows and count come from fields filled
        /// by LoadData, and paging, sorting and filtering all come back through the LoadData
        /// callback. The remaining text attributes are the Portuguese labels of the filter UI.
        /// </summary>
        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<RecebimentoDto>>(0);
            builder.AddAttribute(1, "Data", Recebimentos);
            builder.AddAttribute(2, "Count", count);
            // The grid calls this on paging, sorting, filtering and on RefreshDataAsync, each time
            // with new LoadDataArgs.
            builder.AddAttribute(3, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
            builder.AddAttribute(4, "Style", "height:100%");
            builder.AddAttribute(5, "AllowPaging", true);
            builder.AddAttribute(6, "FilterMode", modoFiltro);
            builder.AddAttribute(7, "Density", Density.Default);
            builder.AddAttribute(8, "AllowFiltering", true);
            builder.AddAttribute(9, "FilterPopupRenderMode", PopupRenderMode.Initial);
            builder.AddAttribute(10, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddAttribute(11, "LogicalFilterOperator", logicalFilterOperatorsSelected);
            builder.AddAttribute(12, "AllowSorting", true);
            // Taken from itensPagina on each render, so a choice made in the popup's dropdown
            // reaches the grid on the next render.
            builder.AddAttribute(13, "PageSize", itensPagina);
            builder.AddAttribute(14, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(15, "AllowRowSelectOnRowClick", true);
            builder.AddAttribute(16, "ApplyFilterText", "Aplicar");
            builder.AddAttribute(17, "ClearFilterText", "Limpar");
            builder.AddAttribute(18, "AndOperatorText", "E");
            builder.AddAttribute(19, "OrOperatorText", "OU");
            builder.AddAttribute(20, "GreaterThanOrEqualsText", "MAIOR QUE OU IGUAL");
            builder.AddAttribute(21, "GreaterThanText", "MAIOR QUE");
            builder.AddAttribute(22, "EqualsText", "IGUAL");
            builder.AddAttribute(23, "NotEqualsText", "DIFERENTE");
            builder.AddAttribute(24, "EmptyText", "VAZIO");
            builder.AddAttribute(25, "IsNullText", "NULO");
            builder.AddAttribute(26, "EndsWithText", "TERMINA COM");
            builder.AddAttribute(27, "StartsWithText", "COMEÇA COM");
            builder.AddAttribute(28, "LessThanOrEqualsText", "MENOR OU IGUAL QUE");
            builder.AddAttribute(29, "LessThanText", "MENOR QUE");
            builder.AddAttribute(30, "IsNotEmptyText", "NÃO É TEXTO VAZIO");
            builder.AddAttribute(31, "IsNotNullText", "NÃO É NULO");
            builder.AddAttribute(32, "EnumFilterSelectText", "Selecione...");
            builder.AddAttribute(33, "ContainsText", "CONTÊM");
            builder.AddAttribute(34, "DoesNotContainText", "NÃO CONTÊM");
            builder.AddAttribute(35, "IsEmptyText", "TEXTO VAZIO");
            builder.AddAttribute(36, "AllColumnsText", "Todas");
            builder.AddAttribute(37, "AllowColumnResize", true);
            builder.AddAttribute(38, "FilterDateFormat", "dd/MM/yyyy");
            builder.AddAttribute(39, "AllowColumnPicking", true);
            builder.AddAttribute(40, "ColumnsShowingText", "colunas sendo mostradas");
            builder.AddAttribute(41, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<RecebimentoDto>>(this, RowClick));
            builder.AddAttribute(42, "Filter", EventCallback.Factory.Create<DataGridColumnFilterEventArgs<RecebimentoDto>>(this, OnFilter));
            builder.AddAttribute(43, "Settings", Settings);
            // Routes through the Settings setter, so every settings change reported by the grid is
            // saved to local storage.
            builder.AddAttribute(44, "SettingsChanged", EventCallback.Factory.Create<DataGridSettings>(this, valor => Settings = valor));
            builder.AddAttribute(45, "Value", RecebimentosSelecionados);
            // Keeps RecebimentosSelecionados in step with the grid's own selection changes.
            builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<IList<RecebimentoDto>>(this, valor => RecebimentosSelecionados = valor));
            builder.AddAttribute(47, "HeaderTemplate", (RenderFragment)RenderCabecalhoGrid);
            builder.AddAttribute(48, "Columns", (RenderFragment)RenderColunas);
            builder.AddComponentReferenceCapture(49, referencia => grid = (RadzenDataGrid<RecebimentoDto>)referencia);
            builder.CloseComponent();
        }

        /// <summary>
        /// Grid header toolbar: a split button whose item value is dispatched by BtnRelatorioClick,
        /// a settings button, and the popup that the settings button toggles. References to the
        /// button and popup are captured for AbrirConfigGrid.
        /// </summary>
        private void RenderCabecalhoGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(2, "Gap", "0.5rem");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(botoes =>
            {
                botoes.OpenComponent<RadzenSplitButton>(0);
                botoes.AddAttribute(1, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, BtnRelatorioClick));
                botoes.AddAttribute(2, "Text", "Relatórios");
                botoes.AddAttribute(3, "Icon", "summarize");
                botoes.AddAttribute(4, "Size", ButtonSize.Small);
                botoes.AddAttribute(5, "ChildContent", (RenderFragment)(itens =>
                {
                    itens.OpenComponent<RadzenSplitButtonItem>(0);
                    itens.AddAttribute(1, "Text", "Relatório");
                    itens.AddAttribute(2, "Icon", "summarize");
                    itens.AddAttribute(3, "Value", "GerarRelatorio");
                    itens.CloseComponent();
                }));
                botoes.CloseComponent();

                botoes.OpenComponent<RadzenButton>(6);
                botoes.AddAttribute(7, "Size", ButtonSize.Small);
                botoes.AddAttribute(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AbrirConfigGrid));
                botoes.AddAttribute(9, "Icon", "settings");
                botoes.AddComponentReferenceCapture(10, referencia => btnConfigs = (RadzenButton)referencia);
                botoes.CloseComponent();

                botoes.OpenComponent<Radzen.Blazor.RadzenPopup>(11);
                botoes.AddAttribute(12, "Lazy", true);
                // Starts hidden with display:none; ToggleAsync in AbrirConfigGrid shows it next to
                // the button.
                botoes.AddAttribute(13, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
                botoes.AddAttribute(14, "ChildContent", (RenderFragment)RenderConfigsGrid);
                botoes.AddComponentReferenceCapture(15, referencia => popConfigs = (Radzen.Blazor.RadzenPopup)referencia);
                botoes.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Body of the configuration popup, in three groups: the page-size dropdown bound to
        /// itensPagina, an E/OU select bar bound to logicalFilterOperatorsSelected, and a select
        /// bar for the grid's filter mode bound to modoFiltro. Each ValueChanged callback only sets
        /// the field; the grid picks up the new value on the next render.
        /// </summary>
        private void RenderConfigsGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "class", "p-3");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cartao =>
            {
                cartao.OpenComponent<RadzenStack>(0);
                cartao.AddAttribute(1, "Gap", "2");
                cartao.AddAttribute(2, "ChildContent", (RenderFragment)(opcoes =>
                {
                    opcoes.OpenComponent<RadzenStack>(0);
                    opcoes.AddAttribute(1, "Orientation", Orientation.Vertical);
                    opcoes.AddAttribute(2, "ChildContent", (RenderFragment)(linha =>
                    {
                        linha.OpenComponent<RadzenLabel>(0);
                        linha.AddAttribute(1, "Text", "Registros por Página");
                        linha.CloseComponent();

                        linha.OpenComponent<RadzenDropDown<int>>(2);
                        linha.AddAttribute(3, "Multiple", false);
                        linha.AddAttribute(4, "Data", itemsPaginas);
                        linha.AddAttribute(5, "TextProperty", "Texto");
                        linha.AddAttribute(6, "ValueProperty", "Valor");
                        linha.AddAttribute(7, "value", itensPagina);
                        linha.AddAttribute(8, "valueChanged", EventCallback.Factory.Create<int>(this, valor => itensPagina = valor));
                        linha.CloseComponent();
                    }));
                    opcoes.CloseComponent();

                    opcoes.OpenComponent<RadzenStack>(3);
                    opcoes.AddAttribute(4, "Orientation", Orientation.Vertical);
                    opcoes.AddAttribute(5, "ChildContent", (RenderFragment)(linha =>
                    {
                        linha.OpenComponent<RadzenLabel>(0);
                        linha.AddAttribute(1, "Text", "Operação dos filtros");
                        linha.CloseComponent();

                        linha.OpenComponent<RadzenSelectBar<Radzen.LogicalFilterOperator>>(2);
                        linha.AddAttribute(3, "Value", logicalFilterOperatorsSelected);
                        linha.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<Radzen.LogicalFilterOperator>(this, valor => logicalFilterOperatorsSelected = valor));
                        linha.AddAttribute(5, "ValueExpression", (System.Linq.Expressions.Expression<Func<Radzen.LogicalFilterOperator>>)(() => logicalFilterOperatorsSelected));
                        linha.AddAttribute(6, "Items", (RenderFragment)(itens =>
                        {
                            itens.OpenComponent<RadzenSelectBarItem>(0);
                            itens.AddAttribute(1, "Text", "E");
                            itens.AddAttribute(2, "Value", (object)Radzen.LogicalFilterOperator.And);
                            itens.CloseComponent();

                            itens.OpenComponent<RadzenSelectBarItem>(3);
                            itens.AddAttribute(4, "Text", "OU");
                            itens.AddAttribute(5, "Value", (object)Radzen.LogicalFilterOperator.Or);
                            itens.CloseComponent();
                        }));
                        linha.CloseComponent();
                    }));
                    opcoes.CloseComponent();

                    opcoes.OpenComponent<RadzenStack>(6);
                    opcoes.AddAttribute(7, "Orientation", Orientation.Vertical);
                    opcoes.AddAttribute(8, "ChildContent", (RenderFragment)(linha =>
                    {
                        linha.OpenComponent<RadzenLabel>(0);
                        linha.AddAttribute(1, "Text", "Modo do Filtro");
                        linha.CloseComponent();

                        linha.OpenComponent<RadzenSelectBar<FilterMode>>(2);
                        linha.AddAttribute(3, "Value", modoFiltro);
                        linha.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<FilterMode>(this, valor => modoFiltro = valor));
                        linha.AddAttribute(5, "ValueExpression", (System.Linq.Expressions.Expression<Func<FilterMode>>)(() => modoFiltro));
                        linha.AddAttribute(6, "Items", (RenderFragment)(itens =>
                        {
                            itens.OpenComponent<RadzenSelectBarItem>(0);
                            itens.AddAttribute(1, "Text", "Simples");
                            itens.AddAttribute(2, "Value", (object)FilterMode.Simple);
                            itens.CloseComponent();

                            itens.OpenComponent<RadzenSelectBarItem>(3);
                            itens.AddAttribute(4, "Text", "Simples com menu");
                            itens.AddAttribute(5, "Value", (object)FilterMode.SimpleWithMenu);
                            itens.CloseComponent();

                            itens.OpenComponent<RadzenSelectBarItem>(6);
                            itens.AddAttribute(7, "Text", "Avançado");
                            itens.AddAttribute(8, "Value", (object)FilterMode.Advanced);
                            itens.CloseComponent();
                        }));
                        linha.CloseComponent();
                    }));
                    opcoes.CloseComponent();
                }));
                cartao.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Column definitions. Id sorts descending by default and shows the total count in its
        /// footer. Valor shows the page sum in its footer, formatted as currency by the current
        /// culture. Origem, Situacao and ModoPagamento filter through RenderFiltroDropDown into
        /// component fields instead of column filter values. Those fields are not part of the grid
        /// settings and return to all values on each initialization. DataVencimento, MesRef and
        /// AnoRef start hidden and can be shown through column picking.
        /// </summary>
        private void RenderColunas(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(0);
            builder.AddAttribute(1, "Property", "Id");
            builder.AddAttribute(2, "Title", "Id");
            builder.AddAttribute(3, "Visible", true);
            builder.AddAttribute(4, "Width", "110px");
            builder.AddAttribute(5, "SortOrder", (SortOrder?)SortOrder.Descending);
            builder.AddAttribute(6, "FooterTemplate", (RenderFragment)(rodape =>
            {
                rodape.AddContent(0, "Q: ");
                rodape.OpenElement(1, "b");
                rodape.AddContent(2, count);
                rodape.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(7);
            builder.AddAttribute(8, "Property", "DataPagamento");
            builder.AddAttribute(9, "FilterProperty", "DataPagamento");
            builder.AddAttribute(10, "Title", "Data Pagamento");
            builder.AddAttribute(11, "Visible", true);
            builder.AddAttribute(12, "FormatString", "{0:dd/MM/yyyy}");
            builder.AddAttribute(13, "Filterable", true);
            builder.AddAttribute(14, "FilterOperator", FilterOperator.Custom);
            // Replaces the standard date filter with a range picker whose callback sets this
            // column's custom expression in SetDataRecebimentoFilter.
            builder.AddAttribute(15, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<RecebimentoDto>>)(coluna => filtro =>
            {
                filtro.OpenComponent<DateRangePicker>(0);
                filtro.AddAttribute(1, "ChangedCallback", EventCallback.Factory.Create<PeriodoData?>(this, periodo => SetDataRecebimentoFilter(coluna, periodo)));
                filtro.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(16);
            builder.AddAttribute(17, "Property", "Valor");
            builder.AddAttribute(18, "Title", "Valor");
            builder.AddAttribute(19, "FormatString", "{0:c2}");
            builder.AddAttribute(20, "Visible", true);
            builder.AddAttribute(21, "MinWidth", "150px");
            builder.AddAttribute(22, "FooterTemplate", (RenderFragment)(rodape =>
            {
                rodape.AddContent(0, "T: ");
                rodape.OpenElement(1, "b");
                rodape.AddContent(2, sum.ToString("C2"));
                rodape.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(23);
            builder.AddAttribute(24, "Property", "Descricao");
            builder.AddAttribute(25, "Title", "Descrição");
            builder.AddAttribute(26, "Visible", true);
            builder.AddAttribute(27, "MinWidth", "250px");
            builder.AddAttribute(28, "FilterProperty", "Descricao");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(29);
            builder.AddAttribute(30, "Property", "Origem");
            builder.AddAttribute(31, "Title", "Origem");
            builder.AddAttribute(32, "Visible", true);
            builder.AddAttribute(33, "Template", (RenderFragment<RecebimentoDto>)(recebimento => celula =>
            {
                celula.OpenElement(0, "span");
                celula.AddContent(1, recebimento.Origem.ToStringF());
                celula.CloseElement();
            }));
            // Passes the current origin set, a setter for the field and an expression naming it,
            // so the multi-select dropdown reads and writes filtroOrigens directly.
            builder.AddAttribute(34, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<RecebimentoDto>>)(coluna => filtro =>
                RenderFiltroDropDown(filtro, dadosFiltroOrigens, "selecionadas", filtroOrigens, valor => filtroOrigens = valor, () => filtroOrigens,
                    item => ((OrigemRecebimento)item.Valor).ToStringF())));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(35);
            builder.AddAttribute(36, "Property", "Situacao");
            builder.AddAttribute(37, "Title", "Situação");
            builder.AddAttribute(38, "Visible", true);
            builder.AddAttribute(39, "Template", (RenderFragment<RecebimentoDto>)(recebimento => celula =>
            {
                celula.OpenComponent<RadzenStack>(0);
                celula.AddAttribute(1, "Orientation", Orientation.Horizontal);
                celula.AddAttribute(2, "JustifyContent", JustifyContent.Stretch);
                celula.AddAttribute(3, "AlignItems", AlignItems.Center);
                celula.AddAttribute(4, "ChildContent", (RenderFragment)(conteudo =>
                {
                    conteudo.OpenComponent<RadzenLabel>(0);
                    conteudo.AddAttribute(1, "Text", recebimento.Situacao.ToStringF());
                    conteudo.CloseComponent();
                }));
                celula.CloseComponent();
            }));
            // Same wiring as the origin filter, bound to filtroSituacoes and labeled with status
            // text.
            builder.AddAttribute(40, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<RecebimentoDto>>)(coluna => filtro =>
                RenderFiltroDropDown(filtro, dadosSituacoes, "selecionados", filtroSituacoes, valor => filtroSituacoes = valor, () => filtroSituacoes,
                    item => ((SituacaoRecebimento)item.Valor).ToStringF())));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(41);
            builder.AddAttribute(42, "Property", "ModoPagamento");
            builder.AddAttribute(43, "Title", "Forma de Pagamento");
            // Same wiring again, bound to filtroModosPagamento; this column sets no Visible
            // attribute and no cell template.
            builder.AddAttribute(44, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<RecebimentoDto>>)(coluna => filtro =>
                RenderFiltroDropDown(filtro, dadosModosPagamento, "selecionados", filtroModosPagamento, valor => filtroModosPagamento = valor, () => filtroModosPagamento,
                    item => ((ModoPagamento)item.Valor).ToStringF())));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(45);
            builder.AddAttribute(46, "Property", "DataVencimento");
            builder.AddAttribute(47, "Title", "Data Vencimento");
            builder.AddAttribute(48, "Visible", false);
            builder.AddAttribute(49, "FormatString", "{0:d}");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(50);
            builder.AddAttribute(51, "Property", "MesRef");
            builder.AddAttribute(52, "Title", "MesRef");
            builder.AddAttribute(53, "Visible", false);
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<RecebimentoDto>>(54);
            builder.AddAttribute(55, "Property", "AnoRef");
            builder.AddAttribute(56, "Title", "AnoRef");
            builder.AddAttribute(57, "Visible", false);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a multi-select dropdown over TextoValor items, reading their Texto and Valor
        /// properties. TValor is the type of the bound filter field. ValueChanged writes the new
        /// selection through alterarValor, and Change refreshes the grid so LoadData rebuilds the
        /// query from that field. textoItem receives each item as dynamic, so its property access
        /// is resolved at run time, and the callers cast Valor back to their enum to produce the
        /// label.
        /// </summary>
        private void RenderFiltroDropDown<TValor>(RenderTreeBuilder builder, System.Collections.IEnumerable dados, string textoSelecionados,
            TValor valor, Action<TValor> alterarValor, System.Linq.Expressions.Expression<Func<TValor>> expressaoValor, Func<dynamic, string> textoItem)
        {
            builder.OpenComponent<RadzenDropDown<TValor>>(0);
            builder.AddAttribute(1, "Data", dados);
            builder.AddAttribute(2, "Multiple", true);
            builder.AddAttribute(3, "TextProperty", "Texto");
            builder.AddAttribute(4, "ValueProperty", "Valor");
            builder.AddAttribute(5, "Change", EventCallback.Factory.Create<object>(this, async x => await grid.RefreshDataAsync()));
            builder.AddAttribute(6, "SelectedItemsText", textoSelecionados);
            builder.AddAttribute(7, "Value", valor);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<TValor>(this, alterarValor));
            builder.AddAttribute(9, "ValueExpression", expressaoValor);
            builder.AddAttribute(10, "Template", (RenderFragment<object>)(item => linha =>
            {
                linha.OpenComponent<RadzenStack>(0);
                linha.AddAttribute(1, "Orientation", Orientation.Horizontal);
                linha.AddAttribute(2, "JustifyContent", JustifyContent.Stretch);
                linha.AddAttribute(3, "AlignItems", AlignItems.Center);
                linha.AddAttribute(4, "ChildContent", (RenderFragment)(conteudo =>
                {
                    conteudo.OpenComponent<RadzenLabel>(0);
                    conteudo.AddAttribute(1, "Text", textoItem(item));
                    conteudo.CloseComponent();
                }));
                linha.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion

    }
}
