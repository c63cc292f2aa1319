/*
 * Shows users in a Radzen data grid at /usuarios, with paging, filtering and sorting done by the
 * server. The render tree is built by hand. The grid's LoadData callback turns the grid's skip,
 * top, filter and order into a paged query for IUsuarioManager, then stores the returned total and
 * items in count and Usuarios and re-renders. The header buttons and a row double-click open
 * UsuarioPage in a dialog, and a true result reloads the grid so it requests data again. The
 * selection lives in usuariosSelecionados through the grid's Value/ValueChanged binding, and the
 * Editar button is enabled only when that list holds entries.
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
using ElleTra.Infra.Client.Managers;
using ElleTra.Infra.Client.Managers.Usuarios;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using System.Security.Claims;

namespace ElleTra.WebAssembly.Pages.Usuarios;

[Route("/usuarios")]
public class ListagemUsuariosPage : ComponentBase
{
    #region Campos
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] public IUsuarioManager usuarioManager { get; set; }
    [Inject] private IToastNotification toast { get; set; }

    private int count;
    /// <summary>
    /// Sent to the grid as PageSize, so each LoadData call asks for 20 rows (args.Top) until the
    /// grid's page size changes.
    /// </summary>
    private int itensPagina = 20;
    bool esconderOpcoes = true;

    private LoadingDialog loading { get; set; }
    /// <summary>
    /// LoadData opens and closes this instance. The reference capture in BuildRenderTree sets it,
    /// so it is null until the page has rendered once.
    /// </summary>
    private LoadingDialog loadingDialog;
    /// <summary>
    /// Set by the reference capture; AdicionarUsuario and EditarUsuario call Reload on it, so it
    /// must have been rendered first.
    /// </summary>
    private RadzenDataGrid<UsuarioDto>? grid;
    private bool isLoading;
    private AuthenticationState AuthState;

    [CascadingParameter]
    public Task<AuthenticationState> AuthStateTask { get; set; }

    /// <summary>
    /// Null until the first successful LoadData; SelecionarTodos copies from it, so a page must
    /// already be loaded.
    /// </summary>
    IEnumerable<UsuarioDto> Usuarios;
    /// <summary>
    /// With single selection mode the grid puts at most one row here. SelecionarTodos can fill it
    /// with the whole current page, and option "2" of SelecaoClick empties it.
    /// </summary>
    IList<UsuarioDto>? usuariosSelecionados;
    FilterMode modoFiltro = FilterMode.Advanced;
    LogicalFilterOperator logicalFilterOperatorsSelected = LogicalFilterOperator.And;

    /// <summary>
    /// Portuguese labels paired with the two logical operators; the grid itself receives only
    /// logicalFilterOperatorsSelected.
    /// </summary>
    IEnumerable<Tuple<string, LogicalFilterOperator>> logicalFilterOperators = new List<Tuple<string, LogicalFilterOperator>>(new[]
    {
        Tuple.Create("E", LogicalFilterOperator.And),
        Tuple.Create("OU", LogicalFilterOperator.Or)
    });

    /// <summary>
    /// Range(5, 100) yields 5 through 104, and keeping multiples of 5 leaves 5, 10, …, 100: twenty
    /// options labelled "Mostrar 5" up to "Mostrar 100".
    /// </summary>
    private IEnumerable<ItemsPagina> itemsPaginas = Enumerable.Range(5, 100).Where(x => x % 5 == 0)
                                                               .Select(x => new ItemsPagina { Texto = $"Mostrar {x}", Valor = x }).ToList();

    class ItemsPagina
    {
        public int Valor { get; set; }
        public string Texto { get; set; }
    }

    #endregion

    #region OnAfterRenderAsync
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }
    #endregion

    protected override async Task OnInitializedAsync()
    {
        // Needs an ancestor that cascades Task<AuthenticationState>; the resolved state is kept in
        // AuthState.
        AuthState = await AuthStateTask;

        await base.OnInitializedAsync();
    }

    #region Layout
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Gives rows a pointer cursor on hover, since a double-click on a row opens the editor.
        builder.AddMarkupContent(0, "<style>\r\n    table.rz-grid-table tr:hover {\r\n        cursor: pointer;\r\n    }\r\n</style>\r\n\r\n");

        // The numeric sequence arguments are fixed literals that Blazor uses to diff renders. Keep
        // them constant and increasing when adding attributes; gaps such as the missing 52 or 63
        // do no harm.
        builder.OpenComponent<RadzenDataGrid<UsuarioDto>>(1);
        // Data, Count and LoadData together make the grid server-driven: it does not page or
        // filter Usuarios itself but raises LoadData and trusts count as the total for its pager.
        builder.AddAttribute(2, "Data", Usuarios);
        builder.AddAttribute(3, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
        builder.AddAttribute(4, "Count", count);
        builder.AddAttribute(5, "Style", "height:100%");
        builder.AddAttribute(6, "AllowPaging", true);
        builder.AddAttribute(7, "FilterMode", modoFiltro);
        builder.AddAttribute(8, "AllowFiltering", true);
        builder.AddAttribute(9, "FilterPopupRenderMode", PopupRenderMode.Initial);
        builder.AddAttribute(10, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
        builder.AddAttribute(11, "LogicalFilterOperator", logicalFilterOperatorsSelected);
        builder.AddAttribute(12, "AllowSorting", true);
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
        builder.AddAttribute(24, "EmptyText", "Nenhum registro encontrado");
        builder.AddAttribute(25, "IsNullText", "NULO");
        builder.AddAttribute(26, "EndsWithText", "TERMINA COM");
        builder.AddAttribute(27, "StartsWithText", "COMEÇA COM");
        builder.AddAttribute(28, "LessThanOrEqualsText", "MENOR OU IGUAL QUE");
        builder.AddAttribute(29, "LessThanText", "MENOR QUE");
        builder.AddAttribute(30, "ContainsText", "CONTÊM");
        builder.AddAttribute(31, "DoesNotContainText", "NÃO CONTÊM");
        builder.AddAttribute(32, "IsEmptyText", "TEXTO VAZIO");
        builder.AddAttribute(33, "AllColumnsText", "Todas");
        builder.AddAttribute(34, "IsNotEmptyText", "NÃO É TEXTO VAZIO");
        builder.AddAttribute(35, "IsNotNullText", "NÃO É NULO");
        builder.AddAttribute(36, "AllowColumnPicking", true);
        builder.AddAttribute(37, "ColumnsShowingText", "colunas sendo mostradas");
        builder.AddAttribute(38, "EnumFilterSelectText", "Selecione...");
        // Bound to the double-click event, not a single click, even though the handler is named
        // RowClick.
        builder.AddAttribute(39, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<UsuarioDto>>(this, RowClick));
        builder.AddAttribute(40, "AllowPickAllColumns", true);
        // Two-way selection binding. The ValueChanged lambda is wrapped in an EventCallback on
        // this component, so the page re-renders and the Editar button's Disabled state follows
        // the new selection.
        builder.AddAttribute(41, "Value", usuariosSelecionados);
        builder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<IList<UsuarioDto>>(this, valor => usuariosSelecionados = valor));

        builder.AddAttribute(43, "HeaderTemplate", (RenderFragment)(cabecalho =>
        {
            cabecalho.OpenComponent<RadzenStack>(44);
            cabecalho.AddAttribute(45, "Orientation", Orientation.Horizontal);
            cabecalho.AddAttribute(46, "Gap", "1rem");
            cabecalho.AddAttribute(47, "ChildContent", (RenderFragment)(botoes =>
            {
                botoes.OpenComponent<RadzenButton>(48);
                botoes.AddAttribute(49, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AdicionarUsuario));
                botoes.AddAttribute(50, "Icon", "add_circle");
                botoes.AddAttribute(51, "Text", "Novo");
                botoes.CloseComponent();

                botoes.OpenComponent<RadzenButton>(53);
                botoes.AddAttribute(54, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarUsuario));
                // Disabled while nothing is selected, either null or an empty list.
                botoes.AddAttribute(55, "Disabled", usuariosSelecionados == null || usuariosSelecionados.Count <= 0);
                botoes.AddAttribute(56, "Icon", "edit");
                botoes.AddAttribute(57, "Text", "Editar");
                botoes.CloseComponent();
            }));
            cabecalho.CloseComponent();
        }));

        builder.AddAttribute(58, "Columns", (RenderFragment)(colunas =>
        {
            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(59);
            colunas.AddAttribute(60, "Property", "Id");
            colunas.AddAttribute(61, "Title", "ID");
            colunas.AddAttribute(62, "Width", "90px");
            colunas.CloseComponent();

            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(64);
            colunas.AddAttribute(65, "Property", "Nome");
            colunas.AddAttribute(66, "Title", "Nome");
            colunas.AddAttribute(67, "MinWidth", "200px");
            colunas.CloseComponent();

            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(69);
            colunas.AddAttribute(70, "Property", "Email");
            colunas.AddAttribute(71, "Title", "Email");
            colunas.AddAttribute(72, "MinWidth", "200px");
            colunas.CloseComponent();

            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(74);
            colunas.AddAttribute(75, "Property", "DataNascimento");
            colunas.AddAttribute(76, "Title", "DataNascimento");
            colunas.AddAttribute(77, "MinWidth", "160px");
            // Hidden at first, but column picking lets the user show it; {0:d} formats the date as
            // a short date in the current culture.
            colunas.AddAttribute(78, "Visible", false);
            colunas.AddAttribute(79, "FormatString", "{0:d}");
            colunas.CloseComponent();

            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(81);
            colunas.AddAttribute(82, "Property", "GrupoUsuarioNome");
            // The column displays the flattened GrupoUsuarioNome, but filters on it reach
            // args.Filter using the nested path GrupoUsuario.Nome, which the server query has to
            // resolve. The two caixa columns below work the same way.
            colunas.AddAttribute(83, "FilterProperty", "GrupoUsuario.Nome");
            colunas.AddAttribute(84, "Title", "Grupo do Usuário");
            colunas.AddAttribute(85, "MinWidth", "100px");
            colunas.AddAttribute(86, "Visible", true);
            colunas.CloseComponent();

            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(88);
            colunas.AddAttribute(89, "Property", "CaixaRecebimentoDescricao");
            colunas.AddAttribute(90, "FilterProperty", "CaixaRecebimento.Descricao");
            colunas.AddAttribute(91, "Title", "Caixa Recebimento");
            colunas.AddAttribute(92, "Visible", true);
            colunas.CloseComponent();

            colunas.OpenComponent<RadzenDataGridColumn<UsuarioDto>>(94);
            colunas.AddAttribute(95, "Property", "CaixaDestinoFechamentoDescricao");
            colunas.AddAttribute(96, "FilterProperty", "CaixaDestinoFechamento.Descricao");
            colunas.AddAttribute(97, "Title", "Caixa Fechamento Destino");
            colunas.AddAttribute(98, "Visible", true);
            colunas.CloseComponent();
        }));

        // The reference capture must be the last thing added before CloseComponent of the grid.
        builder.AddComponentReferenceCapture(99, valor => grid = (RadzenDataGrid<UsuarioDto>)valor);
        builder.CloseComponent();

        builder.OpenComponent<LoadingDialog>(101);
        builder.AddComponentReferenceCapture(102, valor => loadingDialog = (LoadingDialog)valor);
        builder.CloseComponent();
    }
    #endregion

    #region Métodos

    //Chamado sempre que página atualiza dados
    private async Task LoadData(LoadDataArgs args)
    {
        // Maps the grid's Skip to Skip, Top to Take, Filter to Busca and OrderBy to Ordenacao. For
        // example, page 3 with 20 rows gives Skip 40 and Take 20.
        try
        {
            // Opened inside the try so the finally closes it on every path, including the early
            // return and exceptions.
            loadingDialog.Open();

            var resposta = await usuarioManager.ObterPaginadosAsync(new BasePagedQuery
            {
                Skip = args.Skip,
                Take = args.Top,
                Busca = args.Filter,
                Ordenacao = args.OrderBy
            });

            // On a failed response the warning is shown and the method returns before count and
            // Usuarios change, so the grid keeps the previous page.
            if (resposta.Succeeded == false)
            {
                await toast.ShowWarning(resposta.Messages);
                return;
            }

            count = resposta.Data.Total;
            Usuarios = resposta.Data.Itens;

            // Re-renders so the new Data and Count reach the grid.
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Exceptions from the request surface as an error toast with their message; the grid
            // data stays as it was.
            toast.ShowError(ex.Message);
        }
        finally
        {
            loadingDialog.Close();
        }
    }

    private async Task RowClick(DataGridRowMouseEventArgs<UsuarioDto> args)
    {
        // Replaces the selection with the double-clicked row, so EditarUsuario opens that row
        // whatever was selected before.
        usuariosSelecionados = new List<UsuarioDto> { args.Data };
        
        await EditarUsuario();
    }
    #endregion

    private async Task AdicionarUsuario()
    {
        // UsuarioId 0 tells UsuarioPage to open for a new user; the awaited result is what the
        // dialog returns when it closes.
        var result = await radzenDialog.OpenAsync<UsuarioPage>("Novo Usuario", new Dictionary<string, object> { { "UsuarioId", 0 } }, UiConfigs.DialogOptions);

        #region Atualizar dados do grid após sair do popup
        // Only a boolean true reloads the grid. A null result, such as a dismissed dialog, a
        // false, or any other type leaves it unchanged.
        if (result != null)
        {
            // Verifica se o valor retornado é um booleano
            if (result is bool partialUpdateObject)
            {
                if (partialUpdateObject == true)
                {
                    // Reload makes the grid raise LoadData again with its current paging, filter
                    // and order, so the new user appears if it falls on the page.
                    await grid.Reload();
                }
            }
        }
        #endregion
    }

    private async Task EditarUsuario()
    {
        // Edits the first selected entry; the dialog receives its Id as UsuarioId.
        if (usuariosSelecionados != null && usuariosSelecionados[0] != null)
        {
            var result = await radzenDialog.OpenAsync<UsuarioPage>("Editar Usuario", new Dictionary<string, object> { { "UsuarioId", usuariosSelecionados[0].Id } }, UiConfigs.DialogOptions);

            #region Atualizar dados do grid após sair do popup
            if (result != null)
            {
                // Verifica se o valor retornado é um booleano
                if (result is bool partialUpdateObject)
                {
                    if (partialUpdateObject == true)
                    {
                        // Reloads so the edited values show in the grid.
                        await grid.Reload();
                    }
                }
            }
            #endregion
        }
    }

    async Task SelecionarTodos()
    {
        // Builds a new list rather than adding to the old one, so the selection becomes exactly
        // the rows of the current page.
        usuariosSelecionados = new List<UsuarioDto>();
        Usuarios.ToList().ForEach(x => usuariosSelecionados.Add(x));
    }

    // Handler for the button's Click event
    async Task SelecaoClick(RadzenSplitButtonItem? item, string text)
    {
        // Value "1" selects every row on the current page and "2" clears the selection; a null
        // item, a null value or any other value does nothing.
        if (item != null && item.Value != null)
        {
            if (item.Value == "1")
            {
                await SelecionarTodos();
            }

            if (item.Value == "2")
            {
                // An empty list disables the Editar button on the next render.
                usuariosSelecionados = new List<UsuarioDto>();
            }
        }
    }
}
