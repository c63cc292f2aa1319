/*
 * Shows accounts in a Radzen data grid that pages, sorts and filters on the server. Each grid
 * request goes through LoadData to the account manager, and the returned total and page fill count
 * and Contas for the next render. Header buttons open the ContaPage dialog to add or edit, and the
 * grid reloads when the dialog returns true. A popup sets page size, filter operator and filter
 * mode, which reach the grid on the next render. Grid settings are read from local storage at init
 * and written back when the grid reports a change, both under the key from this.ToString().
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;

namespace ElleTra.WebAssembly.Pages.Contas;

[Route("/contas")]
public class ContasPage : ComponentBase
{
    /// <summary>
    /// Page size handed to the grid as PageSize. It starts at 20, which is one of the options built
    /// in itemsPaginas, and changes only through the dropdown in the settings popup.
    /// </summary>
    private int itensPagina = 20;
    private bool configsOpen = false;
    private bool mostrarSaldo = false;
    private bool esconderOpcoes = true;
    /// <summary>
    /// Backing field for Settings. LoadStateAsync writes it directly, so restoring saved settings
    /// does not go through the setter and save them again.
    /// </summary>
    private DataGridSettings _settings;
    /// <summary>
    /// Captured by reference during render. ToogleConfigs uses its element as the anchor the popup
    /// opens against, so it is null until the header has rendered once.
    /// </summary>
    private RadzenButton btnConfigs;
    /// <summary>
    /// Captured from the popup rendered in the header and toggled by ToogleConfigs.
    /// </summary>
    private RadzenPopup popConfigs;
    /// <summary>
    /// Captured grid instance. AdicionarConta and EditarConta call Reload on it, which makes the
    /// grid request data through LoadData again.
    /// </summary>
    private RadzenDataGrid<ContaDto> grid;

    [Inject] public ILocalStorageService storage { get; set; }
    [Inject] IJSRuntime js { get; set; }
    [Inject] DialogService radzenDialog { get; set; }
    [Inject] NavigationManager Navigation { get; set; }
    [Inject] IToastNotification toast { get; set; }
    /// <summary>
    /// Source of the paged account data that LoadData requests.
    /// </summary>
    [Inject] public ElleTra.Infra.Client.Managers.Contas.IContaManager contaManager { get; set; }

    /// <summary>
    /// Two-way bound to the grid's Settings and SettingsChanged parameters. The getter is read on
    /// every render, and the setter persists a new value to local storage.
    /// </summary>
    public DataGridSettings Settings
    {
        get
        {
            return _settings;
        }
        set
        {
            // Skips the save when the grid reports the value already held.
            if (_settings != value)
            {
                _settings = value;
                // Runs the save on the component's dispatcher. The task is not awaited, so the
                // setter returns before the write to local storage finishes.
                InvokeAsync(SaveStateAsync);
            }
        }
    }

    [CascadingParameter]
    public LoadingDialog loadingDialog { get; set; }
    [CascadingParameter]
    public Task<AuthenticationState> AuthStateTask { get; set; }
    private AuthenticationState AuthState;

    /// <summary>
    /// Current page of accounts passed to the grid as Data. It stays null until the first
    /// successful LoadData and keeps the previous page when a load fails.
    /// </summary>
    private IEnumerable<ContaDto> Contas;
    /// <summary>
    /// Total row count reported by the server, passed as the grid's Count so the pager can work out
    /// how many pages exist. It is not the size of Contas.
    /// </summary>
    private int count;
    private bool isLoading;
    /// <summary>
    /// Operator the grid uses to combine column filters. It is set through the first select bar in
    /// the popup.
    /// </summary>
    LogicalFilterOperator logicalFilterOperatorsSelected;
    /// <summary>
    /// Page-size choices for the dropdown. Range(5, 100) yields 5 through 104, and keeping
    /// multiples of 5 leaves 5, 10, ..., 100. That gives 20 entries from "Mostrar 5" to "Mostrar
    /// 100"; 104 is dropped because it is not a multiple of 5.
    /// </summary>
    IEnumerable<ItemsPagina> itemsPaginas = Enumerable.Range(5, 100)
        .Where(x => x % 5 == 0).Select(x => new ItemsPagina()
        {
            Texto = $"Mostrar {x}",
            Valor = x
        })
    .ToList();
    private IEnumerable<Tuple<string, LogicalFilterOperator>> logicalFilterOperators = new List<Tuple<string, LogicalFilterOperator>>
{
    new Tuple<string, LogicalFilterOperator>("E", LogicalFilterOperator.And),
    new Tuple<string, LogicalFilterOperator>("OU", LogicalFilterOperator.Or)
};
    /// <summary>
    /// Grid selection, bound through Value and ValueChanged and also replaced by RowClick.
    /// EditarConta reads its first element, and the Editar button is disabled while it is null or
    /// empty.
    /// </summary>
    IList<ContaDto> ContasSelecionados;
    /// <summary>
    /// Filter mode passed to the grid, changed through the second select bar in the popup.
    /// </summary>
    FilterMode modoFiltro;

    protected override async Task OnInitializedAsync()
    {
        // Waits for the cascaded authentication state and keeps it in AuthState before stored
        // settings are loaded.
        AuthState = await AuthStateTask;
        await base.OnInitializedAsync();
        // Because init awaits before this point, the grid may render once without settings. The
        // render that follows the completion of OnInitializedAsync passes the restored settings.
        await LoadStateAsync();
    }

    /// <summary>
    /// Opens or closes the settings popup next to the settings button. It relies on both references
    /// captured in BuildRenderTree.
    /// </summary>
    async Task ToogleConfigs()
    {
        await popConfigs.ToggleAsync(btnConfigs.Element);
    }

    /// <summary>
    /// Handles the grid's LoadData request by turning its paging, filter and sort state into a
    /// BasePagedQuery. For example, on page 3 with page size 20, Skip is 40 and Take is 20. The
    /// callback is created with this component as receiver, so the component re-renders after it
    /// returns, and the new count and Contas reach the grid.
    /// </summary>
    private async Task LoadData(LoadDataArgs args)
    {
        try
        {
            var res = await contaManager.ObterPaginadosAsync(new BasePagedQuery
            {
                Skip = args.Skip,
                Take = args.Top,
                Busca = args.Filter,
                Ordenacao = args.OrderBy
            });

            // On an unsuccessful result the messages are shown as a warning and count and Contas
            // are left as they were, so the grid keeps showing the previous page.
            if (!res.Succeeded)
            {
                await toast.ShowWarning(res.Messages);
                return;
            }

            // count and Contas are only set here, after a successful result.
            count = res.Data.Total;
            Contas = res.Data.Itens;
        }
        catch (Exception ex)
        {
            // Any exception from the call is shown as an error toast and not rethrown, and the
            // grid data stays unchanged.
            await toast.ShowError(ex.Message);
        }
    }


    /// <summary>
    /// Bound to RowDoubleClick. The clicked row replaces the selection with a one-item list, so
    /// EditarConta finds that row at index 0 and opens it.
    /// </summary>
    private async Task RowClick(DataGridRowMouseEventArgs<ContaDto> args)
    {
        ContasSelecionados = new List<ContaDto>() { args.Data };
        await EditarConta();
    }

    /// <summary>
    /// Opens the dialog with ContaId 0 and type Banco. The grid is reloaded only when the
    /// dialog closes with the bool true. A null result or any other value leaves the grid as it is.
    /// </summary>
    private async Task AdicionarConta()
    {
        // Parameter keys use nameof, so they follow ContaPage's property names.
        var dialog = await radzenDialog.OpenAsync<ContaPage>("Novo Conta",
                                                       new Dictionary<string, object>() { { nameof(ContaPage.ContaId), 0 }, { nameof(ContaPage.TipoNova), ElleTra.Domain.Enums.TipoConta.Banco } }, UiConfigs.DialogOptions);

        if (dialog is bool)
        {
            if ((bool)dialog)
            {
                await grid.Reload();
            }
        }
    }

    /// <summary>
    /// Edits the first selected account by passing only its Id to ContaPage. The grid reloads only
    /// when the dialog returns the bool true, and a null selection or null first element does
    /// nothing.
    /// </summary>
    private async Task EditarConta()
    {
        if (ContasSelecionados != null && ContasSelecionados[0] != null)
        {
            var dialog = await radzenDialog.OpenAsync<ContaPage>("Editar Conta",
                                                       new Dictionary<string, object>() { { nameof(ContaPage.ContaId), ContasSelecionados[0].Id } }, UiConfigs.DialogOptions);

            if (dialog is bool)
            {
                if ((bool)dialog)
                {
                    await grid.Reload();
                }
            }
        }
    }

    /// <summary>
    /// Writes the current Settings under the key from this.ToString(). LoadStateAsync reads the
    /// same expression, so both must keep using it for the round trip to work.
    /// </summary>
    private async Task SaveStateAsync()
    {
        await Task.CompletedTask;
        await storage.SetItemAsync(this.ToString(), Settings);
    }

    /// <summary>
    /// Restores settings only when the key exists in local storage. On a first visit _settings
    /// stays null and the grid gets null Settings.
    /// </summary>
    private async Task LoadStateAsync()
    {
        await Task.CompletedTask;
        if (await storage.ContainKeyAsync(this.ToString()))
        {
            var settings = await storage.GetItemAsync<DataGridSettings>(this.ToString());
            // Assigned to the field rather than the property, so the setter does not write the
            // just-loaded value straight back.
            _settings = settings;
        }
    }

    /// <summary>
    /// Hand-written render tree for the grid, its header toolbar and its columns. Sequence numbers
    /// are fixed constants, one per source position, that the renderer uses to match frames between
    /// renders. New frames need their own unique literal numbers, not computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenDataGrid<ContaDto>>(0);
        // Data and Count come from the last successful LoadData, and the LoadData callback is how
        // the grid asks for each page.
        builder.AddComponentParameter(1, "Data", Contas);
        builder.AddComponentParameter(2, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
        builder.AddComponentParameter(3, "Count", count);
        builder.AddComponentParameter(4, "Style", "height:100%");
        builder.AddComponentParameter(5, "AllowPaging", true);
        builder.AddComponentParameter(6, "FilterMode", modoFiltro);
        builder.AddComponentParameter(7, "IsLoading", isLoading);
        builder.AddComponentParameter(8, "AllowFiltering", true);
        builder.AddComponentParameter(9, "FilterPopupRenderMode", PopupRenderMode.Initial);
        builder.AddComponentParameter(10, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
        // Column filters are combined with the operator chosen in the popup.
        builder.AddComponentParameter(11, "LogicalFilterOperator", logicalFilterOperatorsSelected);
        builder.AddComponentParameter(12, "AllowSorting", true);
        // Changing the page-size dropdown takes effect here on the next render.
        builder.AddComponentParameter(13, "PageSize", itensPagina);
        builder.AddComponentParameter(14, "SelectionMode", DataGridSelectionMode.Single);
        builder.AddComponentParameter(15, "AllowRowSelectOnRowClick", true);
        builder.AddComponentParameter(16, "ApplyFilterText", "Aplicar");
        builder.AddComponentParameter(17, "ClearFilterText", "Limpar");
        builder.AddComponentParameter(18, "AndOperatorText", "E");
        builder.AddComponentParameter(19, "OrOperatorText", "OU");
        builder.AddComponentParameter(20, "GreaterThanOrEqualsText", "MAIOR QUE OU IGUAL");
        builder.AddComponentParameter(21, "GreaterThanText", "MAIOR QUE");
        builder.AddComponentParameter(22, "EqualsText", "IGUAL");
        builder.AddComponentParameter(23, "NotEqualsText", "DIFERENTE");
        builder.AddComponentParameter(24, "EmptyText", "Nenhum registro encontrado");
        builder.AddComponentParameter(25, "IsNullText", "NULO");
        builder.AddComponentParameter(26, "EndsWithText", "TERMINA COM");
        builder.AddComponentParameter(27, "StartsWithText", "COMEÇA COM");
        builder.AddComponentParameter(28, "LessThanOrEqualsText", "MENOR OU IGUAL QUE");
        builder.AddComponentParameter(29, "LessThanText", "MENOR QUE");
        builder.AddComponentParameter(30, "ContainsText", "CONTÊM");
        builder.AddComponentParameter(31, "DoesNotContainText", "NÃO CONTÊM");
        builder.AddComponentParameter(32, "IsEmptyText", "TEXTO VAZIO");
        builder.AddComponentParameter(33, "AllColumnsText", "Todas");
        builder.AddComponentParameter(34, "IsNotEmptyText", "NÃO É TEXTO VAZIO");
        builder.AddComponentParameter(35, "IsNotNullText", "NÃO É NULO");
        builder.AddComponentParameter(36, "AllowColumnPicking", true);
        builder.AddComponentParameter(37, "ColumnsShowingText", "colunas sendo mostradas");
        builder.AddComponentParameter(38, "EnumFilterSelectText", "Selecione...");
        // A double click opens the edit dialog through RowClick. A single click selects the row,
        // because AllowRowSelectOnRowClick is on, and that fills ContasSelecionados through
        // ValueChanged.
        builder.AddComponentParameter(39, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ContaDto>>(this, RowClick));
        builder.AddComponentParameter(40, "Settings", Settings);
        // The grid reports settings changes here. Assigning through the Settings property is what
        // triggers the save to local storage.
        builder.AddComponentParameter(41, "SettingsChanged", EventCallback.Factory.Create<DataGridSettings>(this, value => Settings = value));
        builder.AddComponentParameter(42, "Value", ContasSelecionados);
        // Selection changes land in ContasSelecionados, and the re-render after the callback
        // updates the Editar button's Disabled state.
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<IList<ContaDto>>(this, value => ContasSelecionados = value));
        // Header toolbar with the Novo and Editar buttons, the settings button and the popup that
        // button toggles.
        builder.AddAttribute(44, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenComponent<RadzenStack>(45);
            header.AddComponentParameter(46, "Orientation", Orientation.Horizontal);
            header.AddComponentParameter(47, "Gap", "1rem");
            header.AddAttribute(48, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenButton>(49);
                stack.AddComponentParameter(50, "Size", ButtonSize.Small);
                stack.AddComponentParameter(51, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AdicionarConta));
                stack.AddComponentParameter(52, "Icon", "add_circle_outline");
                stack.AddComponentParameter(53, "Text", "Novo");
                stack.CloseComponent();
                stack.AddMarkupContent(54, "\r\n            ");

                stack.OpenComponent<RadzenButton>(55);
                stack.AddComponentParameter(56, "Size", ButtonSize.Small);
                stack.AddComponentParameter(57, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarConta));
                // Keeps the button from reaching EditarConta with an empty selection.
                stack.AddComponentParameter(58, "Disabled", ContasSelecionados == null || ContasSelecionados.Count <= 0);
                stack.AddComponentParameter(59, "Icon", "edit");
                stack.AddComponentParameter(60, "Text", "Editar");
                stack.CloseComponent();
                stack.AddMarkupContent(61, "\r\n\r\n            ");

                stack.OpenComponent<RadzenButton>(62);
                stack.AddComponentParameter(63, "Icon", "settings");
                stack.AddComponentParameter(64, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToogleConfigs()));
                // Captures the settings button so ToogleConfigs can anchor the popup to its
                // element.
                stack.AddComponentReferenceCapture(65, value => btnConfigs = (RadzenButton)value);
                stack.CloseComponent();
                stack.AddMarkupContent(66, "\r\n            ");

                stack.OpenComponent<RadzenPopup>(67);
                stack.AddComponentParameter(68, "Lazy", true);
                // The popup starts hidden by its inline style and is shown only through
                // ToggleAsync.
                stack.AddComponentParameter(69, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
                stack.AddAttribute(70, "ChildContent", (RenderFragment)(popup =>
                {
                    popup.OpenComponent<RadzenCard>(71);
                    popup.AddComponentParameter(72, "Class", "p-3 border-dark shadow");
                    popup.AddAttribute(73, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<RadzenRow>(74);
                        card.AddAttribute(75, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<RadzenColumn>(76);
                            row.AddAttribute(77, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenStack>(78);
                                column.AddComponentParameter(79, "Orientation", Orientation.Vertical);
                                column.AddAttribute(80, "ChildContent", (RenderFragment)(content =>
                                {
                                    content.OpenComponent<RadzenLabel>(81);
                                    content.AddComponentParameter(82, "Text", "Registros por Página");
                                    content.CloseComponent();
                                    content.AddMarkupContent(83, "\r\n                                ");
                                    content.OpenComponent<RadzenDropDown<int>>(84);
                                    content.AddComponentParameter(85, "Multiple", false);
                                    // The options are passed as a plain IEnumerable. TextProperty
                                    // and ValueProperty name ItemsPagina's properties as strings,
                                    // so renaming Texto or Valor breaks the dropdown.
                                    content.AddComponentParameter(86, "Data", (System.Collections.IEnumerable)itemsPaginas);
                                    content.AddComponentParameter(87, "TextProperty", "Texto");
                                    content.AddComponentParameter(88, "ValueProperty", "Valor");
                                    content.AddComponentParameter(89, "value", itensPagina);
                                    // Choosing an option stores its Valor in itensPagina, which
                                    // the grid receives as PageSize on the re-render that follows.
                                    content.AddComponentParameter(90, "valueChanged", EventCallback.Factory.Create<int>(this, value => itensPagina = value));
                                    content.CloseComponent();
                                }));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                            row.AddMarkupContent(91, "\r\n                        ");

                            row.OpenComponent<RadzenColumn>(92);
                            row.AddAttribute(93, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenStack>(94);
                                column.AddComponentParameter(95, "Orientation", Orientation.Vertical);
                                column.AddAttribute(96, "ChildContent", (RenderFragment)(content =>
                                {
                                    content.OpenComponent<RadzenLabel>(97);
                                    content.AddComponentParameter(98, "Text", "Operação dos filtros");
                                    content.CloseComponent();
                                    content.AddMarkupContent(99, "\r\n                                ");
                                    content.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(100);
                                    content.AddComponentParameter(101, "Value", logicalFilterOperatorsSelected);
                                    content.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, value => logicalFilterOperatorsSelected = value));
                                    // Value, ValueChanged and ValueExpression together form the
                                    // two-way binding for the filter operator, and the new value
                                    // reaches the grid's LogicalFilterOperator on the next render.
                                    content.AddComponentParameter(103, "ValueExpression", (System.Linq.Expressions.Expression<Func<LogicalFilterOperator>>)(() => logicalFilterOperatorsSelected));
                                    content.AddAttribute(104, "Items", (RenderFragment)(items =>
                                    {
                                        items.OpenComponent<RadzenSelectBarItem>(105);
                                        items.AddComponentParameter(106, "Text", "E");
                                        items.AddComponentParameter(107, "Value", (object)LogicalFilterOperator.And);
                                        items.CloseComponent();
                                        items.AddMarkupContent(108, "\r\n                                        ");
                                        items.OpenComponent<RadzenSelectBarItem>(109);
                                        items.AddComponentParameter(110, "Text", "OU");
                                        items.AddComponentParameter(111, "Value", (object)LogicalFilterOperator.Or);
                                        items.CloseComponent();
                                    }));
                                    content.CloseComponent();
                                }));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                            row.AddMarkupContent(112, "\r\n                        ");

                            row.OpenComponent<RadzenColumn>(113);
                            row.AddAttribute(114, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenStack>(115);
                                column.AddComponentParameter(116, "Orientation", Orientation.Vertical);
                                column.AddAttribute(117, "ChildContent", (RenderFragment)(content =>
                                {
                                    content.OpenComponent<RadzenLabel>(118);
                                    content.AddComponentParameter(119, "Text", "Modo do Filtro");
                                    content.CloseComponent();
                                    content.AddMarkupContent(120, "\r\n                                ");
                                    content.OpenComponent<RadzenSelectBar<FilterMode>>(121);
                                    content.AddComponentParameter(122, "Value", modoFiltro);
                                    content.AddComponentParameter(123, "ValueChanged", EventCallback.Factory.Create<FilterMode>(this, value => modoFiltro = value));
                                    // Same binding pattern for the filter mode. The three items
                                    // map to Simple, SimpleWithMenu and Advanced, and the choice
                                    // reaches the grid's FilterMode on the next render.
                                    content.AddComponentParameter(124, "ValueExpression", (System.Linq.Expressions.Expression<Func<FilterMode>>)(() => modoFiltro));
                                    content.AddAttribute(125, "Items", (RenderFragment)(items =>
                                    {
                                        items.OpenComponent<RadzenSelectBarItem>(126);
                                        items.AddComponentParameter(127, "Text", "Simples");
                                        items.AddComponentParameter(128, "Value", (object)FilterMode.Simple);
                                        items.CloseComponent();
                                        items.AddMarkupContent(129, "\r\n                                        ");
                                        items.OpenComponent<RadzenSelectBarItem>(130);
                                        items.AddComponentParameter(131, "Text", "Simples com menu");
                                        items.AddComponentParameter(132, "Value", (object)FilterMode.SimpleWithMenu);
                                        items.CloseComponent();
                                        items.AddMarkupContent(133, "\r\n                                        ");
                                        items.OpenComponent<RadzenSelectBarItem>(134);
                                        items.AddComponentParameter(135, "Text", "Avançado");
                                        items.AddComponentParameter(136, "Value", (object)FilterMode.Advanced);
                                        items.CloseComponent();
                                    }));
                                    content.CloseComponent();
                                }));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    popup.CloseComponent();
                }));
                // Captures the popup so ToogleConfigs can toggle it.
                stack.AddComponentReferenceCapture(137, value => popConfigs = (RadzenPopup)value);
                stack.CloseComponent();
            }));
            header.CloseComponent();
        }));
        builder.AddAttribute(138, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(139);
            columns.AddComponentParameter(140, "Property", "Id");
            columns.AddComponentParameter(141, "Title", "ID");
            columns.AddComponentParameter(142, "Width", "100px");
            columns.CloseComponent();
            columns.AddMarkupContent(143, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(144);
            columns.AddComponentParameter(145, "Property", "Descricao");
            columns.AddComponentParameter(146, "Title", "Descrição");
            columns.AddComponentParameter(147, "MinWidth", "180px");
            columns.CloseComponent();
            columns.AddMarkupContent(148, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(149);
            columns.AddComponentParameter(150, "Property", "DataCadastro");
            columns.AddComponentParameter(151, "Title", "Data Cadastro");
            // Hidden at first. The column picker enabled on the grid can show it.
            columns.AddComponentParameter(152, "Visible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(153, "\r\n        ");

            // Saldo has no Property, so its cell text comes only from the template and filtering
            // is turned off. The template formats Saldo as currency with two decimals in the
            // current culture, so 1234.5 shows as 1234.50 with that culture's symbol and
            // separators.
            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(154);
            columns.AddComponentParameter(155, "Title", "Saldo");
            columns.AddComponentParameter(156, "Visible", false);
            columns.AddComponentParameter(157, "FormatString", "{0:c2}");
            columns.AddComponentParameter(158, "Filterable", false);
            columns.AddAttribute(159, "Template", (RenderFragment<ContaDto>)(c => cell =>
            {
                cell.AddContent(160, string.Format("{0:c2}", c.Saldo));
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(161, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(162);
            // Sorting and filtering for this column use the "Banco.Nome" path, which reaches
            // LoadData through args.OrderBy and args.Filter. The cell itself shows BancoNome.
            columns.AddComponentParameter(163, "Property", "Banco.Nome");
            columns.AddComponentParameter(164, "Title", "Banco");
            columns.AddAttribute(165, "Template", (RenderFragment<ContaDto>)(c => cell =>
            {
                // A null BancoNome shows fixed placeholder text instead of an empty cell. An empty
                // string is shown as it is.
                if (c.BancoNome == null)
                {
                    cell.AddContent(166, "Sem banco atribuído");
                }
                else
                {
                    cell.AddContent(167, c.BancoNome);
                }
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(168, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(169);
            columns.AddComponentParameter(170, "Property", "Agencia");
            columns.AddComponentParameter(171, "Title", "Agencia");
            // Like the other columns here marked not visible, it stays hidden until the user picks
            // it in the column picker.
            columns.AddComponentParameter(172, "Visible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(173, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(174);
            columns.AddComponentParameter(175, "Property", "AgenciaDv");
            columns.AddComponentParameter(176, "Title", "AgenciaDv");
            columns.AddComponentParameter(177, "Visible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(178, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(179);
            columns.AddComponentParameter(180, "Property", "NumConta");
            columns.AddComponentParameter(181, "Title", "NumConta");
            columns.AddComponentParameter(182, "Visible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(183, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(184);
            columns.AddComponentParameter(185, "Property", "ContaDv");
            columns.AddComponentParameter(186, "Title", "ContaDv");
            columns.AddComponentParameter(187, "Visible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(188, "\r\n        ");

            columns.OpenComponent<RadzenDataGridColumn<ContaDto>>(189);
            columns.AddComponentParameter(190, "Property", "Observacao");
            columns.AddComponentParameter(191, "Title", "Observacao");
            columns.AddComponentParameter(192, "Visible", false);
            columns.CloseComponent();
        }));
        // Captures the grid so the add and edit dialogs can call Reload after a save.
        builder.AddComponentReferenceCapture(193, value => grid = (RadzenDataGrid<ContaDto>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Item shape for the page-size dropdown. Its properties are read through the names given as
    /// TextProperty and ValueProperty.
    /// </summary>
    private class ItemsPagina
    {
        public int Valor { get; set; }
        public string Texto { get; set; }
    }
}
