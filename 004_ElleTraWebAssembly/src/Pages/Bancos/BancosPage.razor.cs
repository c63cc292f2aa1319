/*
 * Shows the list of banks to an authorized user as a Radzen data grid, fetching rows from the bank
 * manager one page at a time, and opens the bank dialog to create or edit an entry. The grid asks
 * for data through LoadData, which passes its skip, top, filter and order to a paged query and
 * stores the total and the items in fields bound back to the grid. Grid layout settings go both
 * ways: changes from the grid pass through the Settings setter, which writes them to local
 * storage. After the first render LoadStateAsync reads them back into the backing field, and a
 * re-render hands them to the grid. A settings popup edits the page size, filter operator and
 * filter mode fields that the grid receives on its next render, and a dialog result of true makes
 * the grid reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;

namespace ElleTra.WebAssembly.Pages.Bancos
{
    /// <summary>
    /// Página de Bancos
    /// </summary>
    [Route("/bancos")]
    public class BancosPage : ComponentBase
    {
        #region Private Properties
        private bool configOpen;
        /// <summary>
        /// Rows per page, passed to the grid as PageSize; the default of 20 is one of the values
        /// offered by the page-size dropdown in the settings popup.
        /// </summary>
        private int itensPagina = 20;
        /// <summary>
        /// Indica se as opções do filtro são exibidas
        /// </summary>
        private bool esconderOpcoes = true;
        /// <summary>
        /// Itens da operação dos filtros
        /// </summary>
        private IEnumerable<Tuple<string, LogicalFilterOperator>> logicalFilterOperators =
            new List<Tuple<string, LogicalFilterOperator>>() { Tuple.Create("E", LogicalFilterOperator.And), Tuple.Create("OU", LogicalFilterOperator.Or) };
        /// <summary>
        /// Itens de paginação
        /// </summary>
        private IEnumerable<ItemsPagina> itemsPaginas = Enumerable.Range(5, 100).Where(x => x % 5 == 0).Select(x => new ItemsPagina { Texto = $"Mostrar {x}", Valor = x }).ToList();
        #endregion

        #region Injects

        /// <summary>
        /// Serviço de javascript
        /// </summary>
        [Inject]
        private IJSRuntime js { get; set; }

        /// <summary>
        /// Bancos manager
        /// </summary>
        [Inject]
        public IBancoManager bancoManager { get; set; }

        /// <summary>
        /// radzenDialog
        /// </summary>
        [Inject]
        private DialogService radzenDialog { get; set; }

        /// <summary>
        /// Navigation manager
        /// </summary>
        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// toast notification
        /// </summary>
        [Inject]
        private IToastNotification toast { get; set; }

        /// <summary>
        /// Informa como salvar o localstore
        /// </summary>
        [Inject]
        public ILocalStorageService storage { get; set; }
        #endregion

        #region Public Properties

        /// <summary>
        /// Backing field for Settings; LoadStateAsync writes it directly, so restoring saved
        /// settings does not trigger another save through the setter.
        /// </summary>
        private DataGridSettings _settings;

        /// <summary>
        /// Bound both ways to the grid through its Settings and SettingsChanged parameters, and
        /// also handed to the grid by LoadSettings.
        /// </summary>
        public DataGridSettings Settings
        {
            get => _settings;
            set
            {
                // Only a value that differs from the stored one triggers a save, so assigning the
                // same value again writes nothing.
                if (_settings != value)
                {
                    _settings = value;
                    // The save is queued through InvokeAsync and not awaited, because a property
                    // setter cannot await; the setter returns before storage is written.
                    InvokeAsync(SaveStateAsync);
                }
            }
        }
        /// <summary>
        /// Recebe a tela de loading
        /// </summary>
        [CascadingParameter] public LoadingDialog loadingDialog { get; set; }      

        /// <summary>
        /// Task de Authentication
        /// </summary>
        [CascadingParameter] public Task<AuthenticationState> AuthStateTask { get; set; }
        #endregion
        /// <summary>
        /// Awaits the cascading authentication task once and keeps the resulting state; access to
        /// the grid itself is handled by AuthorizeView in the layout.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AuthState = await AuthStateTask;
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Saved settings are loaded only on the first render; the grid has already rendered
            // once without them, so StateHasChanged is needed to render it again with the restored
            // Settings.
            if (firstRender)
            {
                await LoadStateAsync();
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        int count;
        RadzenDataGrid<BancoDto> grid;
        bool isLoading;
        AuthenticationState AuthState;
        IEnumerable<BancoDto> Bancos;

        IList<BancoDto> BancosSelecionados;
        private FilterMode modoFiltro;
        private LogicalFilterOperator logicalFilterOperatorsSelected;
        private RadzenButton btnConfigs;
        private RadzenPopup configPopup;

        /// <summary>
        /// Opens or closes the settings popup anchored to the settings button element; both
        /// references are captured while the header renders, so this works only after the header
        /// has rendered.
        /// </summary>
        private void TogglewOptions()
        {
            configPopup.ToggleAsync(btnConfigs.Element);
        }

        /// <summary>
        /// Called by the grid whenever it needs a page. For example, with page size 20 on the third
        /// page, Skip is 40 and Top is 20. Filter and OrderBy carry the grid's filter and sort
        /// expressions as the search and ordering of the query.
        /// </summary>
        async Task LoadData(LoadDataArgs args)
        {
            try
            {
                var result = await bancoManager.PaginadosAsync(new Application.Features.Bancos.Queries.BancosPaginadosQuery()
                { Skip = args.Skip, Take = args.Top, Busca = args.Filter, Ordenacao = args.OrderBy });
                // Count takes the server total so the pager can work out the number of pages,
                // while Bancos holds only the rows of the current page.
                count = result.Data.Total;
                Bancos = result.Data.Itens;
                StateHasChanged();
            }
            catch (Exception e)
            {
                // Any failure, including a response without Data, shows the exception message in
                // an error toast; count and Bancos keep the previous page.
                await toast.ShowError($"{e.Message}");
            }
        }

        /// <summary>
        /// Invoked by the grid to get its initial settings. When nothing was restored, Settings is
        /// null and args is left untouched, so the grid keeps its own defaults.
        /// </summary>
        void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            if (Settings != null)
            {
                args.Settings = Settings;
            }
        }

        /// <summary>
        /// Wired to RowDoubleClick: it replaces the selection with the double-clicked row and then
        /// opens the edit dialog for that row.
        /// </summary>
        async Task RowClick(DataGridRowMouseEventArgs<BancoDto> d)
        {
            BancosSelecionados = new List<BancoDto>() { d.Data };
            EditarBanco();
        }
        /// <summary>
        /// Opens the bank dialog with BancoId 0 for a new record. Only a dialog result of true
        /// reloads the grid, which calls LoadData again; closing with no result or with false
        /// leaves the grid as it is.
        /// </summary>
        async Task AdicionarBanco()
        {
            var result = await radzenDialog.OpenAsync<Pages.Bancos.BancoPage>("Novo Banco",
            new Dictionary<string, object>() { { "BancoId", 0 } }, UiConfigs.DialogOptions);
            if (result is bool)
            {
                bool refresh = ((bool)result);
                if (refresh)
                {
                    await grid.Reload();
                }
            }
        }
        /// <summary>
        /// Edits the first selected bank, passing its Id to the dialog. The grid uses single
        /// selection, and the Editar button is disabled while the selection is null or empty.
        /// </summary>
        async Task EditarBanco()
        {
            if (BancosSelecionados != null && BancosSelecionados[0] != null)
            {
                var result = await radzenDialog.OpenAsync<Pages.Bancos.BancoPage>("Editar Banco",
                new Dictionary<string, object>() { { "BancoId", BancosSelecionados[0].Id } }, UiConfigs.DialogOptions);

                // Same refresh rule as AdicionarBanco: only a boolean result of true reloads the
                // current page.
                if (result is bool)
                {
                    bool refresh = ((bool)result);
                    if (refresh)
                    {
                        await grid.Reload();
                    }
                }
            }
        }
        

        /// <summary>
        /// Stores the current settings under the key returned by this.ToString(). LoadStateAsync
        /// reads the same key, so both methods must keep using it for the settings to carry over
        /// between visits.
        /// </summary>
        async Task SaveStateAsync()
        {
            await Task.CompletedTask;
            await storage.SetItemAsync(this.ToString(), Settings);
        }

        async Task LoadStateAsync()
        {
            await Task.CompletedTask;
            // Reads only when the key exists, so on a first visit _settings stays null and the
            // grid falls back to its defaults.
            if (await storage.ContainKeyAsync(this.ToString()))
            {
                DataGridSettings result = await storage.GetItemAsync<DataGridSettings>(this.ToString());
                // Assigns the field and not the property, so the loaded value is not written
                // straight back to storage.
                _settings = result;
            }
        }

        #region Layout

        /// <summary>
        /// The markup is built by hand with RenderTreeBuilder. Each sequence number is a fixed
        /// constant, unique within this component, so the renderer's diff can match frames; the
        /// numbers must stay constant and unique when this code is edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AuthorizeView renders the grid only for an authorized user; its authentication-state
            // context is not used inside the fragment.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(context => gridBuilder =>
            {
                gridBuilder.OpenComponent<RadzenDataGrid<BancoDto>>(2);
                // Data and Count are the fields that LoadData fills, so the grid shows the
                // server's current page and total.
                gridBuilder.AddComponentParameter(3, "Data", Bancos);
                gridBuilder.AddComponentParameter(4, "Count", count);
                gridBuilder.AddComponentParameter(5, "LoadSettings", new Action<DataGridLoadSettingsEventArgs>(LoadSettings));
                // Supplying LoadData makes the grid ask for each page, filter and sort change
                // through this method instead of working on local data.
                gridBuilder.AddComponentParameter(6, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
                gridBuilder.AddComponentParameter(7, "Style", "height:100%");
                gridBuilder.AddComponentParameter(8, "AllowPaging", true);
                gridBuilder.AddComponentParameter(9, "FilterMode", modoFiltro);
                gridBuilder.AddComponentParameter(10, "AllowFiltering", true);
                gridBuilder.AddComponentParameter(11, "FilterPopupRenderMode", PopupRenderMode.Initial);
                gridBuilder.AddComponentParameter(12, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                gridBuilder.AddComponentParameter(13, "LogicalFilterOperator", logicalFilterOperatorsSelected);
                gridBuilder.AddComponentParameter(14, "AllowSorting", true);
                // Changes to itensPagina made in the popup reach the grid here on the next render.
                gridBuilder.AddComponentParameter(15, "PageSize", itensPagina);
                gridBuilder.AddComponentParameter(16, "SelectionMode", DataGridSelectionMode.Single);
                gridBuilder.AddComponentParameter(17, "AllowRowSelectOnRowClick", true);
                gridBuilder.AddComponentParameter(18, "AllowColumnResize", true);
                gridBuilder.AddComponentParameter(19, "ApplyFilterText", "Aplicar");
                gridBuilder.AddComponentParameter(20, "ClearFilterText", "Limpar");
                gridBuilder.AddComponentParameter(21, "AndOperatorText", "E");
                gridBuilder.AddComponentParameter(22, "OrOperatorText", "OU");
                gridBuilder.AddComponentParameter(23, "GreaterThanOrEqualsText", "MAIOR QUE OU IGUAL");
                gridBuilder.AddComponentParameter(24, "GreaterThanText", "MAIOR QUE");
                gridBuilder.AddComponentParameter(25, "EqualsText", "IGUAL");
                gridBuilder.AddComponentParameter(26, "NotEqualsText", "DIFERENTE");
                gridBuilder.AddComponentParameter(27, "EmptyText", "Nenhum registro encontrado");
                gridBuilder.AddComponentParameter(28, "IsNullText", "NULO");
                gridBuilder.AddComponentParameter(29, "EndsWithText", "TERMINA COM");
                gridBuilder.AddComponentParameter(30, "StartsWithText", "COMEÇA COM");
                gridBuilder.AddComponentParameter(31, "LessThanOrEqualsText", "MENOR OU IGUAL QUE");
                gridBuilder.AddComponentParameter(32, "LessThanText", "MENOR QUE");
                gridBuilder.AddComponentParameter(33, "ContainsText", "CONTÊM");
                gridBuilder.AddComponentParameter(34, "DoesNotContainText", "NÃO CONTÊM");
                gridBuilder.AddComponentParameter(35, "IsEmptyText", "TEXTO VAZIO");
                gridBuilder.AddComponentParameter(36, "AllColumnsText", "Todas");
                gridBuilder.AddComponentParameter(37, "IsNotEmptyText", "NÃO É TEXTO VAZIO");
                gridBuilder.AddComponentParameter(38, "IsNotNullText", "NÃO É NULO");
                gridBuilder.AddComponentParameter(39, "AllowColumnPicking", true);
                gridBuilder.AddComponentParameter(40, "ColumnsShowingText", "colunas sendo mostradas");
                gridBuilder.AddComponentParameter(41, "EnumFilterSelectText", "Selecione...");
                // Only a double-click opens the editor; a single click just selects the row,
                // because AllowRowSelectOnRowClick is on.
                gridBuilder.AddComponentParameter(42, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BancoDto>>(this, RowClick));
                gridBuilder.AddComponentParameter(43, "Settings", Settings);
                // Changes from the grid go through the Settings setter, which saves them to local
                // storage.
                gridBuilder.AddComponentParameter(44, "SettingsChanged", EventCallback.Factory.Create<DataGridSettings>(this, value => Settings = value));
                gridBuilder.AddComponentParameter(45, "Value", BancosSelecionados);
                // Keeps the selection in BancosSelecionados, which enables the Editar button and
                // supplies the row to EditarBanco.
                gridBuilder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<IList<BancoDto>>(this, value => BancosSelecionados = value));
                gridBuilder.AddAttribute(47, "HeaderTemplate", (RenderFragment)RenderHeader);
                gridBuilder.AddAttribute(143, "Columns", (RenderFragment)RenderColumns);
                // Captures the grid instance that AdicionarBanco and EditarBanco use to call
                // Reload.
                gridBuilder.AddComponentReferenceCapture(179, value => grid = (RadzenDataGrid<BancoDto>)value);
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Header row holding the title, the Novo and Editar buttons and a settings button; the
        /// settings button and popup references are captured here for TogglewOptions.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(48);
            builder.AddComponentParameter(49, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(50, "Style", "width:100%");
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<RadzenText>(52);
                stackBuilder.AddComponentParameter(53, "Text", "Bancos");
                stackBuilder.AddComponentParameter(54, "TextStyle", TextStyle.DisplayH5);
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenButton>(56);
                stackBuilder.AddComponentParameter(57, "Size", ButtonSize.Small);
                stackBuilder.AddComponentParameter(58, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AdicionarBanco));
                stackBuilder.AddComponentParameter(59, "Icon", "add_circle_outline");
                stackBuilder.AddComponentParameter(60, "Text", "Novo");
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenButton>(62);
                stackBuilder.AddComponentParameter(63, "Size", ButtonSize.Small);
                stackBuilder.AddComponentParameter(64, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarBanco));
                // Evaluated on every render, and a render follows each selection change because
                // the ValueChanged callback targets this component.
                stackBuilder.AddComponentParameter(65, "Disabled", BancosSelecionados == null || BancosSelecionados.Count <= 0);
                stackBuilder.AddComponentParameter(66, "Icon", "edit");
                stackBuilder.AddComponentParameter(67, "Text", "Editar");
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenButton>(69);
                stackBuilder.AddComponentParameter(70, "Size", ButtonSize.Small);
                stackBuilder.AddComponentParameter(71, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => TogglewOptions()));
                stackBuilder.AddComponentParameter(72, "Icon", "settings");
                stackBuilder.AddComponentReferenceCapture(73, value => btnConfigs = (RadzenButton)value);
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenPopup>(75);
                stackBuilder.AddComponentParameter(76, "Lazy", true);
                stackBuilder.AddComponentParameter(77, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
                stackBuilder.AddAttribute(78, "ChildContent", (RenderFragment)RenderConfigPopup);
                stackBuilder.AddComponentReferenceCapture(142, value => configPopup = (RadzenPopup)value);
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Popup body with three columns, each bound to a field that the grid receives on its next
        /// render: page size, how filters combine, and the filter mode. Callbacks created with this
        /// component as receiver re-render it after each change, which pushes the new value to the
        /// grid.
        /// </summary>
        private void RenderConfigPopup(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(79);
            builder.AddAttribute(80, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<RadzenColumn>(81);
                rowBuilder.AddAttribute(82, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenStack>(83);
                    columnBuilder.AddComponentParameter(84, "Orientation", Orientation.Vertical);
                    columnBuilder.AddAttribute(85, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<RadzenLabel>(86);
                        stackBuilder.AddComponentParameter(87, "Text", "Registros por Página");
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenDropDown<int>>(89);
                        stackBuilder.AddComponentParameter(90, "Multiple", false);
                        // itemsPaginas holds 5, 10, ..., 100: Range(5, 100) yields 5 through 104,
                        // and the multiple-of-5 filter keeps 20 of those values.
                        stackBuilder.AddComponentParameter(91, "Data", itemsPaginas);
                        stackBuilder.AddComponentParameter(92, "TextProperty", "Texto");
                        stackBuilder.AddComponentParameter(93, "ValueProperty", "Valor");
                        stackBuilder.AddComponentParameter(94, "value", itensPagina);
                        stackBuilder.AddComponentParameter(95, "valueChanged", EventCallback.Factory.Create<int>(this, value => itensPagina = value));
                        stackBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<RadzenColumn>(97);
                rowBuilder.AddAttribute(98, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenStack>(99);
                    columnBuilder.AddComponentParameter(100, "Orientation", Orientation.Vertical);
                    columnBuilder.AddAttribute(101, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<RadzenLabel>(102);
                        stackBuilder.AddComponentParameter(103, "Text", "Operação dos filtros");
                        stackBuilder.CloseComponent();

                        // Chooses whether column filters are combined with And (E) or Or (OU); the
                        // grid gets the choice through its LogicalFilterOperator parameter.
                        stackBuilder.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(105);
                        stackBuilder.AddComponentParameter(106, "Value", logicalFilterOperatorsSelected);
                        stackBuilder.AddComponentParameter(107, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, value => logicalFilterOperatorsSelected = value));
                        stackBuilder.AddComponentParameter(108, "ValueExpression", (Expression<Func<LogicalFilterOperator>>)(() => logicalFilterOperatorsSelected));
                        stackBuilder.AddAttribute(109, "Items", (RenderFragment)(itemsBuilder =>
                        {
                            itemsBuilder.OpenComponent<RadzenSelectBarItem>(110);
                            itemsBuilder.AddComponentParameter(111, "Text", "E");
                            itemsBuilder.AddComponentParameter(112, "Value", (object)LogicalFilterOperator.And);
                            itemsBuilder.CloseComponent();

                            itemsBuilder.OpenComponent<RadzenSelectBarItem>(114);
                            itemsBuilder.AddComponentParameter(115, "Text", "OU");
                            itemsBuilder.AddComponentParameter(116, "Value", (object)LogicalFilterOperator.Or);
                            itemsBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<RadzenColumn>(118);
                rowBuilder.AddAttribute(119, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenStack>(120);
                    columnBuilder.AddComponentParameter(121, "Orientation", Orientation.Vertical);
                    columnBuilder.AddAttribute(122, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<RadzenLabel>(123);
                        stackBuilder.AddComponentParameter(124, "Text", "Modo do Filtro");
                        stackBuilder.CloseComponent();

                        // Switches the grid's FilterMode between the simple, simple-with-menu and
                        // advanced filter modes.
                        stackBuilder.OpenComponent<RadzenSelectBar<FilterMode>>(126);
                        stackBuilder.AddComponentParameter(127, "Value", modoFiltro);
                        stackBuilder.AddComponentParameter(128, "ValueChanged", EventCallback.Factory.Create<FilterMode>(this, value => modoFiltro = value));
                        stackBuilder.AddComponentParameter(129, "ValueExpression", (Expression<Func<FilterMode>>)(() => modoFiltro));
                        stackBuilder.AddAttribute(130, "Items", (RenderFragment)(itemsBuilder =>
                        {
                            itemsBuilder.OpenComponent<RadzenSelectBarItem>(131);
                            itemsBuilder.AddComponentParameter(132, "Text", "Simples");
                            itemsBuilder.AddComponentParameter(133, "Value", (object)FilterMode.Simple);
                            itemsBuilder.CloseComponent();

                            itemsBuilder.OpenComponent<RadzenSelectBarItem>(135);
                            itemsBuilder.AddComponentParameter(136, "Text", "Simples com menu");
                            itemsBuilder.AddComponentParameter(137, "Value", (object)FilterMode.SimpleWithMenu);
                            itemsBuilder.CloseComponent();

                            itemsBuilder.OpenComponent<RadzenSelectBarItem>(139);
                            itemsBuilder.AddComponentParameter(140, "Text", "Avançado");
                            itemsBuilder.AddComponentParameter(141, "Value", (object)FilterMode.Advanced);
                            itemsBuilder.CloseComponent();
                        }));
                        stackBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Columns of the grid. Property names are matched to BancoDto members by string, so
        /// renaming a member of the DTO requires updating these values.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<BancoDto>>(144);
            builder.AddComponentParameter(145, "Property", "Id");
            builder.AddComponentParameter(146, "Title", "Id");
            builder.AddComponentParameter(147, "Width", "100px");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<BancoDto>>(149);
            builder.AddComponentParameter(150, "Property", "LogoBanco.Bytes");
            builder.AddComponentParameter(151, "Title", "Logo");
            // Filtering and sorting are turned off for the logo column, which shows image bytes.
            builder.AddComponentParameter(152, "Filterable", false);
            builder.AddComponentParameter(153, "Sortable", false);
            builder.AddComponentParameter(154, "Width", "120px");
            builder.AddAttribute(155, "Template", (RenderFragment<BancoDto>)(banco => templateBuilder =>
            {
                // The image is rendered only when FileModel and its bytes are both present;
                // otherwise the cell stays empty. The bytes are put inline as a base64 data URI,
                // so each row carries its whole image in the markup.
                if (banco.FileModel != null && banco.FileModel.Bytes != null)
                {
                    templateBuilder.OpenElement(156, "img");
                    templateBuilder.AddAttribute(157, "src", "data:image/bmp;base64, " + Convert.ToBase64String(banco.FileModel.Bytes));
                    templateBuilder.AddAttribute(158, "class", "card-img-top");
                    templateBuilder.AddAttribute(159, "alt", "...");
                    templateBuilder.AddAttribute(160, "style", "max-width:100px;");
                    templateBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<BancoDto>>(162);
            builder.AddComponentParameter(163, "Property", "Nome");
            builder.AddComponentParameter(164, "Title", "Nome");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<BancoDto>>(166);
            builder.AddComponentParameter(167, "Property", "Site");
            builder.AddComponentParameter(168, "Title", "Site");
            builder.AddAttribute(169, "Template", (RenderFragment<BancoDto>)(banco => templateBuilder =>
            {
                // Site is rendered as a link that opens in a new tab, with the same text as its
                // target.
                templateBuilder.OpenElement(170, "a");
                templateBuilder.AddAttribute(171, "href", banco.Site);
                templateBuilder.AddAttribute(172, "target", "_blank");
                templateBuilder.AddContent(173, banco.Site);
                templateBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<BancoDto>>(175);
            builder.AddComponentParameter(176, "Property", "Codigo");
            builder.AddComponentParameter(177, "Title", "Codigo");
            builder.AddComponentParameter(178, "Width", "120px");
            builder.CloseComponent();
        }

        #endregion

        /// <summary>
        /// Option for the page-size dropdown. The dropdown reads Texto and Valor by name through
        /// TextProperty and ValueProperty, so these property names must match those strings.
        /// </summary>
        class ItemsPagina
        {
            public int Valor { get; set; }
            public string Texto { get; set; }
        }
    }
}
