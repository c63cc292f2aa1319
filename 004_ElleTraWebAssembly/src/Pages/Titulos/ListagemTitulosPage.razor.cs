/*
 * Lists títulos page by page in a Radzen data grid whose markup is built by hand in
 * BuildRenderTree, and runs actions on them: printing, baixa, resending, Sicoob lookup, rejection
 * details and due-date change. For each page, sort or filter change, the grid calls LoadData,
 * which sends paging, ordering and the filter text to tituloManager and stores the returned rows
 * and total in lista and Count for the next render. titulosSelecionados is the selection shared by
 * the checkbox column, the grid's own row selection, double click, the context menu and the header
 * buttons, and every action reads it. The grid layout is saved to browser localStorage on each
 * change and read back after the first render. loadingDialog and grid are set by reference capture
 * during rendering, so the handlers that use them only work once the page has rendered.
 */
#nullable disable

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
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Text.Json;

namespace ElleTra.WebAssembly.Pages.Titulos;

/// <summary>
/// Page component at /titulos with no .razor markup: BuildRenderTree and the Render* methods build
/// the whole UI with RenderTreeBuilder. The sequence numbers in each method are fixed literals so
/// the renderer can diff frames between renders.
/// </summary>
[Route("/titulos")]
public class ListagemTitulosPage : ComponentBase
{

    [Parameter]
    public string FiltroGeral { get; set; }

    [Inject]
    private IJSRuntime js { get; set; }

    [Inject]
    private DialogService radzenDialog { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private IToastNotification toast { get; set; }

    [Inject]
    public ILocalStorageService storage { get; set; }

    [Inject]
    public AuthenticationStateProvider authProvider { get; set; }

    /// <summary>
    /// Read once in OnInitializedAsync and used only by ImpedirAlterarVencimento. The header
    /// buttons check the AuthenticationState that AuthorizeView passes in instead.
    /// </summary>
    AuthenticationState authState { get; set; }

    [Inject]
    public ITituloManager tituloManager { get; set; }

    [Inject]
    public ContextMenuService contextMenuService { get; set; }

    [CascadingParameter]
    public CascadingAuthenticationState CascadingAuthentication { get; set; }


    /// <summary>
    /// Backing field for the persisted grid layout. LoadGridSettings writes this field directly
    /// rather than the property, so loading a layout does not save it straight back.
    /// </summary>
    Radzen.DataGridSettings dataGridSettings;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is null until the first render
    /// completes.
    /// </summary>
    LoadingDialog loadingDialog;
    /// <summary>
    /// Page size handed to the grid as PageSize. It starts at 20, is replaced by a saved PageSize
    /// in LoadGridSettings, and is changed by the dropdown in the settings popup.
    /// </summary>
    int itensPagina = 20;
    bool configsOpen = false;
    /// <summary>
    /// Total number of matching rows on the server, as opposed to lista.Count. The grid's pager
    /// needs it because only one page is loaded at a time.
    /// </summary>
    int Count;
    RadzenDataGrid<TituloDto> grid;
    /// <summary>
    /// Null and an empty list both mean nothing is selected (see NenhumSelecionado). The grid's
    /// ValueChanged can swap in its own list object, and double click, the context menu and
    /// select-all replace the list outright.
    /// </summary>
    IList<TituloDto> titulosSelecionados = null;

    /// <summary>
    /// Holds only the rows of the page LoadData fetched last, not the whole result set.
    /// </summary>
    List<TituloDto> lista;

    /// <summary>
    /// Bound to the grid's Settings and SettingsChanged, so any change the user makes to columns,
    /// sorting or page size passes through this setter.
    /// </summary>
    Radzen.DataGridSettings DataGridSettings
    {
        get => dataGridSettings;
        set
        {
            if (dataGridSettings != value)
            {
                dataGridSettings = value;
                // A property setter cannot await, so the save is queued through InvokeAsync and
                // runs later without being awaited. The reference check stops a save when the same
                // settings object is assigned again.
                InvokeAsync(SaveGridSettings);
            }
        }
    }

    /// <summary>
    /// Every EstadoTitulo value as a list, used as the options of the state filter dropdown.
    /// </summary>
    IEnumerable<EstadoTitulo> estadosTitulo = Enum.GetValues(typeof(EstadoTitulo))
        .ToDynamicList<EstadoTitulo>();

    RadzenPopup configsPopup;
    RadzenButton btnConfigs;

    bool isBusy;

    /// <summary>
    /// Three states from the tri-state checkbox: null for no filter, true for overdue only, false
    /// for everything that is not overdue.
    /// </summary>
    bool? filtroVencido;

    /// <summary>
    /// Bound to the multi-select state filter. Null or empty means every state passes.
    /// </summary>
    IEnumerable<EstadoTitulo> estadosSelecionados;

    /// <summary>
    /// Captures the user's authentication state before the first render, so
    /// ImpedirAlterarVencimento can check permissions during rendering.
    /// </summary>
    protected async override Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Recupera o usuário atual
        authState = await authProvider.GetAuthenticationStateAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs only once, after the first render. By then the grid reference exists for
        // UiConfigs.AplicarTextosGrid, and the saved settings can be fetched through JS interop.
        if (firstRender)
        {
            // Load the grid settings
            await LoadGridSettings();
            // Aplica os textos dos botões da DataGrid
            UiConfigs.AplicarTextosGrid(ref grid);
        }
    }

    /// <summary>
    /// LoadData handler for the grid's server-side mode. It turns LoadDataArgs into a
    /// BasePagedQuery, asks tituloManager for a single page, and stores the rows and the total. On
    /// failure a toast is shown and lista and Count keep the previous page.
    /// </summary>
    private async Task LoadData(LoadDataArgs args)
    {
        try
        {
            isBusy = true;
            // A FiltroGeral passed in as a parameter is joined to the grid's own filter with &&.
            // For example, "A" plus a grid filter "B" gives "A && B". Skip and Top come from the
            // pager, for example 40 and 20 for page 3 at 20 rows per page.
            var filtro = new BasePagedQuery()
            {
                Ordenacao = args.OrderBy,
                Busca = FiltroGeral != null ? $"{FiltroGeral} && {args.Filter}" : args.Filter,
                Skip = args.Skip,
                Take = args.Top
            };

            // The call reports failure through Succeeded and Messages. Exceptions, such as
            // transport errors, go to the catch block instead.
            var retorno = await tituloManager.ObterPaginadosAsync(filtro);
            if (!retorno.Succeeded)
            {
                await toast.ShowWarning(retorno.Messages);
                return;
            }

            if (retorno.Succeeded)
            {
                // Copied into a List because the grid's Data parameter is read from this field on
                // the next render.
                lista = retorno.Data.Itens.ToList();

                Count = retorno.Data.Total;
            }

        }
        catch (Exception e)
        {
            Console.WriteLine($"StackTrace: {e.StackTrace}");
            // Faça algo com o erro, como exibir uma mensagem
            await toast.ShowError("Ocorreu um erro ao carregar os dados: " + e.Message);
        }
        finally
        {
            // Runs on the early return and on exceptions too, so the grid's IsLoading indicator is
            // always turned off.
            isBusy = false;
        }
    }

    /// <summary>
    /// A double click replaces the whole selection with the clicked row before calling
    /// EditarTitulo.
    /// </summary>
    async Task RowDoubleClick(TituloDto item)
    {
        titulosSelecionados = new List<TituloDto> { item };

        await EditarTitulo();
    }


    async Task AdicionarTitulo()
    {
    }

    async Task EditarTitulo()
    {
    }

    /// <summary>
    /// Toggles one row in titulosSelecionados, matching rows by Id rather than by reference,
    /// because the DTOs for the same row can be different objects after a reload.
    /// </summary>
    void CheckTipoInstalacaoChange(TituloDto titulo)
    {
        if (titulosSelecionados == null)
        {
            titulosSelecionados = new List<TituloDto> { titulo };
            // Only the first selection is pushed to the grid here. Later additions and removals
            // change only the list. SelectRow runs without being awaited.
            _ = grid.SelectRow(titulo, true);
        }
        else if (titulosSelecionados.Any(x => x.Id == titulo.Id))
        {
            // Removes the entry found by Id, which may be a different object from titulo.
            titulosSelecionados.Remove(titulosSelecionados.FirstOrDefault(x => x.Id == titulo.Id));
        }
        else
        {
            titulosSelecionados.Add(titulo);
        }
    }

    /// <summary>
    /// Called through the DataGridSettings setter. Filter values and custom filter expressions are
    /// cleared on each column before serializing, so only the layout persists and filters do not
    /// come back on the next visit. These columns belong to the live settings object.
    /// </summary>
    async Task SaveGridSettings()
    {
        if (DataGridSettings != null)
        {
            foreach (var column in DataGridSettings.Columns)
            {
                column.FilterValue = null;
                column.CustomFilterExpression = null;
            }
            // The storage key is this.ToString(), which for this component yields the type's full
            // name. Saving and loading use the same key, so one layout is kept per page type in
            // each browser.
            await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
        }
    }

    /// <summary>
    /// Reads the layout saved by SaveGridSettings. A missing key, an empty value, or the literal
    /// text "null" leaves the settings unset and the grid keeps its defaults.
    /// </summary>
    async Task LoadGridSettings()
    {
        Console.WriteLine("ListagemClientesPage.razor.cs=" + this.ToString());
        var settings = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());
        if (!string.IsNullOrEmpty(settings) && settings != "null")
        {
            dataGridSettings = JsonSerializer.Deserialize<Radzen.DataGridSettings>(settings);
            // A saved page size takes priority over the default 20 for itensPagina.
            if (dataGridSettings.PageSize != null)
            {
                itensPagina = dataGridSettings.PageSize.Value;
            }
        }
    }

    /// <summary>
    /// Grid LoadSettings callback. It hands back the loaded layout when there is one. Otherwise it
    /// leaves args.Settings alone, so the grid keeps its own settings.
    /// </summary>
    void LoadSettings(DataGridLoadSettingsEventArgs args)
    {
        if (DataGridSettings != null)
        {
            args.Settings = DataGridSettings;
        }
    }

    void ToggleConfigs()
    {
        // Opens or closes the settings popup, anchored to the settings button's element. Both
        // references come from reference capture in RenderBotoes. The returned task is not
        // awaited.
        configsPopup.ToggleAsync(btnConfigs.Element);
    }

    /// <summary>
    /// Handler for the split button in the header. The clicked item's Value picks the print mode.
    /// Any other item, including a click on the main button part, only shows an info toast.
    /// </summary>
    async Task ImprimirClick(RadzenSplitButtonItem item)
    {
        if (item.Value == UiConfigs.ImpressaoTitulo.Selecionados)
        {
            await Imprimir();
        }
        else if (item.Value == UiConfigs.ImpressaoTitulo.NaoEnviados)
        {
            await ImprimirNaoImpressos();
        }
        else
        {
            await toast.ShowInfo("Opção de impressão não implementada");
        }
    }

    /// <summary>
    /// Prints the selected títulos one after another. Print data for every selected Id is fetched
    /// in one call, then each entry goes to the browser function ImprimirBoleto01. The Ids of the
    /// entries handed over are sent back at the end so they are flagged as printed.
    /// </summary>
    async Task Imprimir()
    {
        if (titulosSelecionados.Count > 0)
        {
            int impressas;
            try
            {
                // The loading dialog stays open for the whole run, and the finally block closes it
                // even on a warning return or an error.
                loadingDialog.Open("Obtendo dados das faturas...");

                var retImpressao = await tituloManager.ImprimirTitulosAsync(titulosSelecionados.Select(x => x.Id).ToArray());
                if (!retImpressao.Succeeded)
                {
                    await toast.ShowWarning(retImpressao.Messages);
                    return;
                }

                // The counter is 1-based because it is shown before each print. For three títulos
                // the dialog reads 1/3, 2/3, then 3/3.
                impressas = 1;

                var titulosImpressos = new List<int>();

                foreach (var titulo in retImpressao.Data)
                {
                    // The dialog text is updated through InvokeAsync so the change runs on the
                    // renderer's synchronization context.
                    await InvokeAsync(() =>
                    {
                        loadingDialog.UpdateText($"Imprimindo faturas {impressas}/{retImpressao.Data.Count}");
                    });

                    // Each entry from retImpressao.Data is serialized and passed to the JavaScript
                    // function ImprimirBoleto01. The loop waits for each call to return before the
                    // next one.
                    await js.InvokeVoidAsync("ImprimirBoleto01", titulo);

                    impressas++;

                    // Adiciona o Id do título impresso à lista
                    titulosImpressos = titulosImpressos.Append(titulo.Id).ToList();

                    // A 100 ms pause between entries, so ten títulos add about one second to the
                    // run.
                    await Task.Delay(100);
                }

                // Reached only when every entry has been handed to the browser without an
                // exception. After an exception nothing is flagged as printed.
                await tituloManager.MarcarFaturasComoImpressasAsync(titulosImpressos.ToArray());

            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
            finally
            {
                loadingDialog.Close();
            }

        }
    }

    /// <summary>
    /// Same print loop as Imprimir, but the server chooses the títulos (those not yet printed) and
    /// the selection is not used. It does not call MarcarFaturasComoImpressasAsync afterwards.
    /// </summary>
    async Task ImprimirNaoImpressos()
    {
        try
        {

            loadingDialog.Open("Obtendo dados das faturas...");

            var retImpressao = await tituloManager.ImprimirTitulosNaoImpressosAsync();
            if (!retImpressao.Succeeded)
            {
                await toast.ShowWarning(retImpressao.Messages);
                return;
            }

            int impressas = 1;
            foreach (var titulo in retImpressao.Data)
            {
                await InvokeAsync(() =>
                {
                    loadingDialog.UpdateText($"Imprimindo faturas {impressas}/{retImpressao.Data.Count}");
                });

                await js.InvokeVoidAsync("ImprimirBoleto01", titulo);

                impressas++;
                await Task.Delay(100);
            }

        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
            Console.WriteLine(ex.StackTrace);
        }
        finally
        {
            loadingDialog.Close();
        }
    }

    /// <summary>
    /// Turns the tri-state "Vencido" checkbox into a custom Dynamic LINQ filter on the column. True
    /// keeps only EmAberto títulos whose due date is before today; false keeps the negation, so it
    /// includes títulos in other states and EmAberto ones not yet due. Null clears the filter and
    /// returns before the refresh step.
    /// </summary>
    private async Task FiltroVencidoChanged(RadzenDataGridColumn<TituloDto> column)
    {
        if (!filtroVencido.HasValue)
        {
            await column.SetCustomFilterExpressionAsync("");
            return;
        }
        else
        {
            // Cria a expressão de filtro com base na seleção
            var expressionFilter = filtroVencido.Value
                ? $"Estado == {(int)EstadoTitulo.EmAberto} && DataVencimento < DateOnly.FromDateTime(DateTime.Now)"
                : $"!(Estado == {(int)EstadoTitulo.EmAberto} && DataVencimento < DateOnly.FromDateTime(DateTime.Now))";

            // Aplica o filtro à coluna
            await column.SetCustomFilterExpressionAsync(expressionFilter);
        }
        // Atualiza os dados da DataGrid para refletir a mudança
        await grid.RefreshDataAsync();
    }

    /// <summary>
    /// Builds a Dynamic LINQ "in" filter from the states chosen in the multi-select. An empty or
    /// null choice clears the filter and returns before the refresh.
    /// </summary>
    private async Task FiltroEstadoChanged(RadzenDataGridColumn<TituloDto> column)
    {
        if (estadosSelecionados == null || estadosSelecionados.Count() == 0)
        {
            await column.SetCustomFilterExpressionAsync("");
            return;
        }
        else
        {
            // The enum values are written as integers. Choosing two states gives "Estado in (x,
            // y)", where x and y are those states' numeric values.
            var expressionFilter = $"Estado in ({string.Join(", ", estadosSelecionados.Select(x => (int)x).ToArray())})";

            await column.SetCustomFilterExpressionAsync(expressionFilter);
        }
        // Atualiza os dados da DataGrid para refletir a mudança
        await grid.RefreshDataAsync();
    }

    /// <summary>
    /// Asks the server to perform the baixa of one título. The success toast says the request was
    /// made. The grid is not refreshed here, so the row keeps its old state until the next load.
    /// </summary>
    async Task BaixarTitulo(TituloDto titulo)
    {
        // Opened before the try, and the finally block always closes it.
        loadingDialog.Open();

        try
        {
            var retorno = await tituloManager.BaixarTituloAsync(titulo.Id);
            if (!retorno.Succeeded)
            {
                await toast.ShowWarning(retorno.Messages);
                return;
            }

            await toast.ShowSuccess("Requisição de baixa de Título efetuada com sucesso.");

        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
            Console.WriteLine(ex.StackTrace);
        }
        finally
        {
            loadingDialog.Close();
        }

    }

    /// <summary>
    /// Opens the Sicoob lookup dialog for the título's NossoNumero. Because the dialog is awaited,
    /// the loading dialog stays open until the Sicoob dialog is closed.
    /// </summary>
    async Task ConsultarTituloSicoob(TituloDto titulo)
    {
        loadingDialog.Open();
        try
        {

            await radzenDialog.OpenAsync<ConsultarTituloSicoobDialog>("Consultar Título Sicoob", new Dictionary<string, object>
            {
                {"NossoNumero", titulo.NossoNumero }
            },
            new DialogOptions() { Resizable = true });
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
            Console.WriteLine(ex.StackTrace);
        }
        finally
        {
            loadingDialog.Close();
        }

    }

    /// <summary>
    /// Right-click handler for a cell. The clicked row becomes the only selection, and the menu
    /// offers only the actions valid for that row's state. For example, a Criado row gets only
    /// "Reenviar", a Rejeitado row only "Ver motivo rejeição", and a Baixado row only "Consultar
    /// Sicoob".
    /// </summary>
    async Task OnCellContextMenu(DataGridCellMouseEventArgs<TituloDto> args)
    {
        // This must run before the menu is built: ImpedirAlterarVencimento and Imprimir both read
        // titulosSelecionados and need it to hold just this row.
        titulosSelecionados = new List<TituloDto> { args.Data };

        var items = new List<ContextMenuItem>();

        if (args.Data.Estado == EstadoTitulo.EmAberto)
            items.Add(new ContextMenuItem() { Text = "Imprimir", Value = 1 });

        if (args.Data.Estado == EstadoTitulo.Criado)
            items.Add(new ContextMenuItem() { Text = "Reenviar", Value = 4 });

        if (args.Data.Estado == EstadoTitulo.EmAberto)
            items.Add(new ContextMenuItem() { Text = "Baixar", Value = 2 });

        // Evaluated for the one-row selection set above. Since it requires EmAberto, "Alterar
        // Vencimento" appears only next to Imprimir and Baixar, and only when the row is not
        // overdue and the permission check passes.
        if (!ImpedirAlterarVencimento)
            items.Add(new ContextMenuItem() { Text = "Alterar Vencimento", Value = 6 });

        // Criado and Rejeitado títulos have no Sicoob lookup on the menu; every other state does.
        if (args.Data.Estado != EstadoTitulo.Criado && args.Data.Estado != EstadoTitulo.Rejeitado)
            items.Add(new ContextMenuItem() { Text = "Consultar Sicoob", Value = 3 });

        if (args.Data.Estado == EstadoTitulo.Rejeitado)
            items.Add(new ContextMenuItem() { Text = "Ver motivo rejeição", Value = 5 });

        // The Value numbers link menu items to actions. They are neither ordered nor contiguous in
        // the menu, so changing one means changing both the item and the matching branch here.
        contextMenuService.Open(args, items, async (e) =>
        {
            if (e.Value is int)
            {
                var num = (int)e.Value;
                if (num == 1)
                {
                    await Imprimir();
                }
                else if (num == 2)
                {
                    await BaixarTitulo(args.Data);
                }
                else if (num == 3)
                {
                    await ConsultarTituloSicoob(args.Data);
                }
                else if (num == 4)
                {
                    await EnviarTitulo(args.Data);
                }
                else if (num == 5)
                {
                    await VerMotivoRejeicao(args.Data);
                }
                else if (num == 6)
                {
                    await AlterarVencimento();
                }
            }
        });
    }

    /// <summary>
    /// Shows the rejection text of the título in a details dialog. Any error is reported with a
    /// toast.
    /// </summary>
    private async Task VerMotivoRejeicao(TituloDto data)
    {
        try
        {
            await radzenDialog.OpenAsync<VerDetalhesDialog>("Motivo da Rejeição", new Dictionary<string, object>
            {
                {"Detalhes", data.MotivoOcorrenciaTexto }
            });
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Asks the server to send the título again. This is the "Reenviar" menu action, offered only
    /// for Criado títulos.
    /// </summary>
    private async Task EnviarTitulo(TituloDto data)
    {
        try
        {
            var retorno = await tituloManager.EnviarTituloAsync(data.Id);

            if (!retorno.Succeeded)
            {
                await toast.ShowWarning(retorno.Messages);
                return;
            }

            await toast.ShowSuccess("Título enviado com sucesso.");
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Badge colour for the Estado column. The overdue flag wins over the state, so an overdue
    /// EmAberto título shows Danger rather than Primary. States not listed fall back to Warning.
    /// </summary>
    BadgeStyle GetBadgeStyle(TituloDto titulo)
    {
        if (titulo.Vencido) return BadgeStyle.Danger;

        return titulo.Estado switch
        {
            EstadoTitulo.EmAberto => BadgeStyle.Primary,
            EstadoTitulo.Baixado => BadgeStyle.Success,
            EstadoTitulo.Cancelado => BadgeStyle.Warning,
            EstadoTitulo.Criado => BadgeStyle.Light,
            EstadoTitulo.Rejeitado => BadgeStyle.Danger,
            EstadoTitulo.Expirado => BadgeStyle.Secondary,
            _ => BadgeStyle.Warning
        };
    }

    bool NenhumSelecionado => titulosSelecionados == null || titulosSelecionados.Count == 0;

    /// <summary>
    /// Printing the selected slips is allowed only for exactly one selected slip in the EmAberto
    /// state.
    /// </summary>
    bool ImpedirImpressaoSelecionados
    {
        get
        {
            if (titulosSelecionados == null || titulosSelecionados.Count != 1) return true;

            if (titulosSelecionados.FirstOrDefault().Estado != EstadoTitulo.EmAberto) return true;

            return false;
        }
    }

    /// <summary>
    /// Decides whether changing the due date is blocked. It is allowed only when exactly one título
    /// is selected, that título is EmAberto and not overdue, and the user passes the
    /// "CarteirasCobranca.AlterarVencimento" check through authState. It drives both the header
    /// button's Disabled state and the context-menu item.
    /// </summary>
    bool ImpedirAlterarVencimento
    {
        get
        {
            if (titulosSelecionados == null || titulosSelecionados.Count != 1) return true;

            var tituloSelecionado = titulosSelecionados.FirstOrDefault();

            if (tituloSelecionado.Estado != EstadoTitulo.EmAberto) return true;

            if (tituloSelecionado.Vencido) return true;

            return !authState.User.TemPermissao("CarteirasCobranca.AlterarVencimento");
        }
    }


    /// <summary>
    /// Opens the due-date dialog for the first selected título. A bool result from the dialog
    /// triggers a grid reload. Any other result, such as a closed dialog, leaves the grid as it is.
    /// </summary>
    private async Task AlterarVencimento()
    {
        try
        {
            var retorno = await radzenDialog.OpenAsync<AlterarVencimentoFaturaDialog>("Alterar Vencimento", new Dictionary<string, object>
            {
                {"Titulo", titulosSelecionados[0] }
            });

            if (retorno is bool)
            {
                await grid.RefreshDataAsync();
            }
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Looks only at the first Role claim and tests it with string Contains. A role value that
    /// contains the permission text anywhere inside it counts. No Role claim at all gives false.
    /// </summary>
    static bool PossuiPermissao(AuthenticationState estado, string permissao) =>
        estado.User.FindFirst(ClaimTypes.Role)?.Value.Contains(permissao) ?? false;

    /// <summary>
    /// Builds a per-row cell template that renders a RadzenBadge. The style and text are computed
    /// from the row through the two delegates, so one helper serves the Estado, Vencido, Impresso
    /// and Importado columns.
    /// </summary>
    static RenderFragment<TituloDto> TemplateBadge(Func<TituloDto, BadgeStyle> estilo, Func<TituloDto, string> texto) =>
        data => builder =>
        {
            builder.OpenComponent<RadzenBadge>(0);
            builder.AddAttribute(1, "BadgeStyle", estilo(data));
            builder.AddAttribute(2, "Text", texto(data));
            builder.CloseComponent();
        };

    /// <summary>
    /// Adds one grid column with its parameters given by name. The region gives each column its own
    /// sequence-number scope, so the fixed inner numbers 0 and 1 don't clash between columns. The
    /// sequencia passed in must stay unique and stable per column.
    /// </summary>
    static void AdicionarColuna(RenderTreeBuilder builder, int sequencia, Dictionary<string, object> parametros)
    {
        builder.OpenRegion(sequencia);
        builder.OpenComponent<RadzenDataGridColumn<TituloDto>>(0);
        builder.AddMultipleAttributes(1, parametros);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The page content is rendered through AuthorizeView's ChildContent, which receives the
        // current AuthenticationState. That state is passed down so the header can check
        // permissions.
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(estado => conteudo => RenderConteudo(conteudo, estado)));
        builder.CloseComponent();
        // The loading dialog sits outside AuthorizeView, and its reference is captured into
        // loadingDialog for the action handlers.
        builder.OpenComponent<LoadingDialog>(2);
        builder.AddComponentReferenceCapture(3, valor => loadingDialog = (LoadingDialog)valor);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the grid in a full-height stack so the grid can fill the page.
    /// </summary>
    void RenderConteudo(RenderTreeBuilder builder, AuthenticationState estado)
    {
        builder.OpenComponent<RadzenStack>(0);
        builder.AddAttribute(1, "Style", "height:100%");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(conteudo => RenderGrid(conteudo, estado)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Configures the grid for server-side data: rows come only from LoadData through lista, the
    /// pager uses Count, and selection, settings and page size are bound to this component's
    /// fields.
    /// </summary>
    void RenderGrid(RenderTreeBuilder builder, AuthenticationState estado)
    {
        builder.OpenComponent<RadzenDataGrid<TituloDto>>(0);
        builder.AddAttribute(1, "Density", Density.Compact);
        builder.AddAttribute(2, "Style", "width: 100%; height:100%");
        builder.AddAttribute(3, "LoadSettings", new Action<DataGridLoadSettingsEventArgs>(LoadSettings));
        // lista is null until LoadData first returns, so the grid starts out with no rows.
        builder.AddAttribute(4, "Data", lista);
        builder.AddAttribute(5, "PageSize", itensPagina);
        builder.AddAttribute(6, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<TituloDto>>(this, args => RowDoubleClick(args.Data)));
        builder.AddAttribute(7, "AllowPaging", true);
        builder.AddAttribute(8, "AllowSorting", true);
        builder.AddAttribute(9, "AllowFiltering", true);
        builder.AddAttribute(10, "AllowRowSelectOnRowClick", true);
        builder.AddAttribute(11, "SelectionMode", DataGridSelectionMode.Multiple);
        builder.AddAttribute(12, "AllowColumnResize", true);
        builder.AddAttribute(13, "CellContextMenu", EventCallback.Factory.Create<DataGridCellMouseEventArgs<TituloDto>>(this, OnCellContextMenu));
        builder.AddAttribute(14, "FilterMode", FilterMode.Simple);
        builder.AddAttribute(15, "AllowColumnPicking", true);
        builder.AddAttribute(16, "Count", Count);
        builder.AddAttribute(17, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
        builder.AddAttribute(18, "ColumnsShowingText", "Colunas");
        builder.AddAttribute(19, "EmptyText", "sem registros");
        builder.AddAttribute(20, "IsLoading", isBusy);
        builder.AddAttribute(21, "ColumnsPickerMaxSelectedLabels", 5);
        builder.AddAttribute(22, "AllColumnsText", "Todas");
        // Settings, together with SettingsChanged, goes through the DataGridSettings property, so
        // every layout change the grid reports is saved to localStorage.
        builder.AddAttribute(23, "Settings", DataGridSettings);
        builder.AddAttribute(24, "SettingsChanged", EventCallback.Factory.Create<Radzen.DataGridSettings>(this, valor => DataGridSettings = valor));
        // Multiple selection is bound two-way to titulosSelecionados. When the grid changes the
        // selection it assigns its own list, replacing whatever list the page held.
        builder.AddAttribute(25, "Value", titulosSelecionados);
        builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<IList<TituloDto>>(this, valor => titulosSelecionados = valor));
        builder.AddAttribute(27, "HeaderTemplate", (RenderFragment)(cabecalho => RenderCabecalho(cabecalho, estado)));
        builder.AddAttribute(28, "Columns", (RenderFragment)RenderColunas);
        // The grid reference is used by the filter handlers, the refresh button, the settings
        // popup and CheckTipoInstalacaoChange.
        builder.AddComponentReferenceCapture(29, valor => grid = (RadzenDataGrid<TituloDto>)valor);
        builder.CloseComponent();
    }

    /// <summary>
    /// Header toolbar for the grid, laid out horizontally and capped at 30px high.
    /// </summary>
    void RenderCabecalho(RenderTreeBuilder builder, AuthenticationState estado)
    {
        builder.OpenComponent<RadzenStack>(0);
        builder.AddAttribute(1, "Orientation", Orientation.Horizontal);
        builder.AddAttribute(2, "Style", "max-height:30px;");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(conteudo => RenderBotoes(conteudo, estado)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Header buttons. Print and due-date change appear only when PossuiPermissao finds the
    /// permission on the state from AuthorizeView. The sequence numbers go up in blocks of ten so
    /// the frames keep stable numbers whether or not the optional buttons are rendered.
    /// </summary>
    void RenderBotoes(RenderTreeBuilder builder, AuthenticationState estado)
    {
        if (PossuiPermissao(estado, "Titulos.Imprimir"))
        {
            builder.OpenComponent<RadzenSplitButton>(0);
            builder.AddAttribute(1, "Text", "Imprimir");
            builder.AddAttribute(2, "Size", ButtonSize.Small);
            builder.AddAttribute(3, "Icon", "print");
            builder.AddAttribute(4, "AlwaysOpenPopup", true);
            builder.AddAttribute(5, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ImprimirClick));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderItensImpressao);
            builder.CloseComponent();
        }

        if (PossuiPermissao(estado, "CarteirasCobranca.AlterarVencimento"))
        {
            builder.OpenComponent<RadzenButton>(10);
            builder.AddAttribute(11, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AlterarVencimento));
            builder.AddAttribute(12, "Size", ButtonSize.Small);
            // Re-evaluated on each render, so the button turns on only when the selection is a
            // single EmAberto título that is not overdue.
            builder.AddAttribute(13, "Disabled", ImpedirAlterarVencimento);
            builder.AddAttribute(14, "Icon", "edit");
            builder.AddAttribute(15, "Text", "Alterar Vencimento");
            builder.CloseComponent();
        }

        builder.OpenComponent<RadzenButton>(20);
        builder.AddAttribute(21, "Size", ButtonSize.Small);
        builder.AddAttribute(22, "ImageAlternateText", "Atualizar");
        builder.AddAttribute(23, "Icon", "refresh");
        // Reloads the current page through LoadData with the grid's current paging, sorting and
        // filters.
        builder.AddAttribute(24, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => grid.RefreshDataAsync()));
        builder.CloseComponent();

        builder.OpenComponent<RadzenButton>(30);
        builder.AddAttribute(31, "Size", ButtonSize.Small);
        builder.AddAttribute(32, "Icon", "settings");
        builder.AddAttribute(33, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleConfigs));
        builder.AddComponentReferenceCapture(34, valor => btnConfigs = (RadzenButton)valor);
        builder.CloseComponent();

        // Settings popup, opened by ToggleConfigs and anchored to the settings button. Its
        // reference is captured for the same purpose.
        builder.OpenComponent<RadzenPopup>(40);
        builder.AddAttribute(41, "Lazy", true);
        builder.AddAttribute(42, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
        builder.AddAttribute(43, "ChildContent", (RenderFragment)RenderConfigs);
        builder.AddComponentReferenceCapture(44, valor => configsPopup = (RadzenPopup)valor);
        builder.CloseComponent();
    }

    void RenderItensImpressao(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenSplitButtonItem>(0);
        builder.AddAttribute(1, "Text", "Selecionados");
        builder.AddAttribute(2, "Disabled", ImpedirImpressaoSelecionados);
        builder.AddAttribute(3, "Value", UiConfigs.ImpressaoTitulo.Selecionados);
        builder.CloseComponent();

        builder.OpenComponent<RadzenSplitButtonItem>(4);
        builder.AddAttribute(5, "Text", "Todos não impressos");
        builder.AddAttribute(6, "Value", UiConfigs.ImpressaoTitulo.NaoEnviados);
        builder.CloseComponent();
    }

    /// <summary>
    /// Contents of the settings popup: the And/Or operator that combines column filters, and the
    /// page-size choice.
    /// </summary>
    void RenderConfigs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenCard>(0);
        builder.AddAttribute(1, "Class", "px-3 py-2");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(cartao =>
        {
            cartao.OpenComponent<RadzenText>(0);
            cartao.AddAttribute(1, "ChildContent", (RenderFragment)(texto => texto.AddContent(0, "Operação entre filtros")));
            cartao.CloseComponent();

            cartao.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(2);
            // Binds directly to the grid's LogicalFilterOperator, so this content depends on the
            // grid reference having been captured before it renders.
            cartao.AddAttribute(3, "Value", grid.LogicalFilterOperator);
            cartao.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, valor => grid.LogicalFilterOperator = valor));
            cartao.AddAttribute(5, "ValueExpression", (Expression<Func<LogicalFilterOperator>>)(() => grid.LogicalFilterOperator));
            cartao.AddAttribute(6, "Items", (RenderFragment)(itens =>
            {
                itens.OpenComponent<RadzenSelectBarItem>(0);
                itens.AddAttribute(1, "Value", LogicalFilterOperator.And);
                itens.AddAttribute(2, "Text", "E");
                itens.CloseComponent();

                itens.OpenComponent<RadzenSelectBarItem>(3);
                itens.AddAttribute(4, "Value", LogicalFilterOperator.Or);
                itens.AddAttribute(5, "Text", "OU");
                itens.CloseComponent();
            }));
            cartao.CloseComponent();

            cartao.OpenComponent<RadzenFormField>(7);
            cartao.AddAttribute(8, "Text", "Registros por Página");
            cartao.AddAttribute(9, "Class", "mt-2");
            cartao.AddAttribute(10, "Variant", Variant.Outlined);
            cartao.AddAttribute(11, "ChildContent", (RenderFragment)(campo =>
            {
                campo.OpenComponent<RadzenDropDown<int>>(0);
                // Fixed page sizes to choose from. The new value reaches the grid as PageSize on
                // the next render of the grid.
                campo.AddAttribute(1, "Data", new int[] { 20, 40, 60, 80, 100 });
                campo.AddAttribute(2, "Value", itensPagina);
                campo.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<int>(this, valor => itensPagina = valor));
                campo.AddAttribute(4, "ValueExpression", (Expression<Func<int>>)(() => itensPagina));
                campo.CloseComponent();
            }));
            cartao.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Column definitions. Columns whose values live on related entities sort through a
    /// SortProperty path, and their FilterTemplate writes a custom filter expression on that path
    /// rather than on the DTO property.
    /// </summary>
    void RenderColunas(RenderTreeBuilder builder)
    {
        // The selection column draws its own checkboxes instead of using the grid's selection
        // column, and it is excluded from picking, sorting and filtering.
        AdicionarColuna(builder, 0, new Dictionary<string, object>
        {
            ["Width"] = "60px",
            ["Pickable"] = false,
            ["Sortable"] = false,
            ["Filterable"] = false,
            ["HeaderTemplate"] = (RenderFragment)RenderSelecionarTodos,
            ["Template"] = (RenderFragment<TituloDto>)(data => celula => RenderSelecionarTitulo(celula, data))
        });

        AdicionarColuna(builder, 1, new Dictionary<string, object>
        {
            ["MinWidth"] = "80px",
            ["Width"] = "80px",
            ["Filterable"] = true,
            ["Title"] = "ID",
            ["Property"] = "Id",
            ["FilterProperty"] = "Id"
        });

        // The Estado column uses a custom filter operator, so the grid sends the expression built
        // by FiltroEstadoChanged rather than a filter of its own.
        AdicionarColuna(builder, 2, new Dictionary<string, object>
        {
            ["MinWidth"] = "80px",
            ["Filterable"] = true,
            ["Title"] = "Estado",
            ["FilterOperator"] = FilterOperator.Custom,
            ["Property"] = "Estado",
            ["FilterProperty"] = "Estado",
            ["Template"] = TemplateBadge(GetBadgeStyle, data => data.Estado.ToStringF()),
            ["FilterTemplate"] = (RenderFragment<RadzenDataGridColumn<TituloDto>>)(coluna => filtro => RenderFiltroEstado(filtro, coluna))
        });

        AdicionarColuna(builder, 3, new Dictionary<string, object>
        {
            ["Title"] = "Vencido",
            ["MinWidth"] = "80px",
            ["Width"] = "80px",
            ["Property"] = "Vencido",
            ["FilterProperty"] = "Vencido",
            ["Sortable"] = false,
            ["Filterable"] = true,
            ["FilterOperator"] = FilterOperator.Custom,
            ["Template"] = TemplateBadge(data => data.Vencido ? BadgeStyle.Danger : BadgeStyle.Success, data => data.Vencido ? "Vencido" : "Normal"),
            ["FilterTemplate"] = (RenderFragment<RadzenDataGridColumn<TituloDto>>)(coluna => filtro => RenderFiltroVencido(filtro, coluna))
        });

        AdicionarColuna(builder, 4, new Dictionary<string, object>
        {
            ["Title"] = "Impresso",
            ["MinWidth"] = "80px",
            ["Width"] = "80px",
            ["Property"] = "Impresso",
            ["FilterProperty"] = "Impresso",
            ["Template"] = TemplateBadge(data => data.Impresso ? BadgeStyle.Success : BadgeStyle.Danger, data => data.Impresso ? "Sim" : "Não")
        });

        // Rows show the flattened ContratoNumInstalacao, while sorting and filtering use the
        // navigation path Contrato.Instalacao.NumeroInstalacao.
        AdicionarColuna(builder, 5, new Dictionary<string, object>
        {
            ["MinWidth"] = "300px",
            ["Filterable"] = true,
            ["Title"] = "Instalação",
            ["SortProperty"] = "Contrato.Instalacao.NumeroInstalacao",
            ["Property"] = "ContratoNumInstalacao",
            ["FilterOperator"] = FilterOperator.Custom,
            ["FilterTemplate"] = (RenderFragment<RadzenDataGridColumn<TituloDto>>)(coluna => filtro => RenderFiltroTexto(filtro, coluna, "Contrato.Instalacao.NumeroInstalacao"))
        });

        AdicionarColuna(builder, 6, new Dictionary<string, object>
        {
            ["Filterable"] = true,
            ["Title"] = "Vencimento",
            ["Property"] = "DataVencimento"
        });

        AdicionarColuna(builder, 7, new Dictionary<string, object>
        {
            ["Filterable"] = true,
            ["Title"] = "Ref.",
            ["Property"] = "MesReferencia"
        });

        AdicionarColuna(builder, 8, new Dictionary<string, object>
        {
            ["Visible"] = false,
            ["Filterable"] = true,
            ["Title"] = "Data Credito",
            ["Property"] = "DataCredito"
        });

        AdicionarColuna(builder, 9, new Dictionary<string, object>
        {
            ["Visible"] = false,
            ["Filterable"] = true,
            ["Title"] = "Nosso Núm.",
            ["Property"] = "NossoNumero"
        });

        // "{0:c2}" formats as currency with two decimals in the current culture.
        AdicionarColuna(builder, 10, new Dictionary<string, object>
        {
            ["Title"] = "Valor",
            ["Property"] = "ValorTitulo",
            ["FormatString"] = "{0:c2}"
        });

        // "{0:0.0#}" shows one or two decimals: 12 becomes "12.0", 12.5 becomes "12.5" and 3.456
        // becomes "3.46".
        AdicionarColuna(builder, 11, new Dictionary<string, object>
        {
            ["Title"] = "Consumo",
            ["Property"] = "Consumo",
            ["FormatString"] = "{0:0.0#}"
        });

        AdicionarColuna(builder, 12, new Dictionary<string, object>
        {
            ["Title"] = "Compensado",
            ["Property"] = "Compensado",
            ["FormatString"] = "{0:0.0#}"
        });

        AdicionarColuna(builder, 13, new Dictionary<string, object>
        {
            ["Title"] = "Cliente",
            ["Property"] = "ClienteNome",
            ["SortProperty"] = "Cliente.Nome",
            ["FilterOperator"] = FilterOperator.Custom,
            ["FilterTemplate"] = (RenderFragment<RadzenDataGridColumn<TituloDto>>)(coluna => filtro => RenderFiltroTexto(filtro, coluna, "Cliente.Nome"))
        });

        AdicionarColuna(builder, 14, new Dictionary<string, object>
        {
            ["Visible"] = false,
            ["Filterable"] = true,
            ["Title"] = "Importado",
            ["Property"] = "Importado",
            ["Template"] = TemplateBadge(data => data.Importado ? BadgeStyle.Success : BadgeStyle.Danger, data => data.Importado ? "Sim" : "Não")
        });
    }

    /// <summary>
    /// Select-all checkbox for the current page only. It shows as checked when any row of the page
    /// is selected, not only when all rows are.
    /// </summary>
    void RenderSelecionarTodos(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenCheckBox<bool>>(0);
        builder.AddAttribute(1, "TriState", false);
        builder.AddAttribute(2, "Value", lista?.Any(i => titulosSelecionados != null && titulosSelecionados.Contains(i)) ?? false);
        builder.AddAttribute(3, "Change", EventCallback.Factory.Create<bool>(this, args =>
        {
            // Checking copies every row of the current page into a new selection list. Unchecking
            // sets the selection to null.
            titulosSelecionados = args ? lista.ToList() : null;
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Row checkbox. Whether it is checked is worked out from titulosSelecionados by Id on each
    /// render. A change toggles that row and re-renders so the header checkbox and the toolbar
    /// buttons update.
    /// </summary>
    void RenderSelecionarTitulo(RenderTreeBuilder builder, TituloDto data)
    {
        builder.OpenComponent<RadzenCheckBox<bool>>(0);
        builder.AddAttribute(1, "TriState", false);
        builder.AddAttribute(2, "Value", titulosSelecionados != null && titulosSelecionados.Any(x => x.Id == data.Id));
        builder.AddAttribute(3, "Change", EventCallback.Factory.Create<bool>(this, args =>
        {
            CheckTipoInstalacaoChange(data);
            StateHasChanged();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Multi-select filter for Estado. ValueChanged keeps estadosSelecionados bound, and
    /// FiltroEstadoChanged builds the column's custom filter from it.
    /// </summary>
    void RenderFiltroEstado(RenderTreeBuilder builder, RadzenDataGridColumn<TituloDto> coluna)
    {
        builder.OpenComponent<RadzenDropDown<IEnumerable<EstadoTitulo>>>(0);
        builder.AddAttribute(1, "Multiple", true);
        builder.AddAttribute(2, "Style", "width:100%;");
        builder.AddAttribute(3, "Change", EventCallback.Factory.Create<object>(this, args => FiltroEstadoChanged(coluna)));
        builder.AddAttribute(4, "Placeholder", "Todos");
        builder.AddAttribute(5, "Data", estadosTitulo);
        builder.AddAttribute(6, "Value", estadosSelecionados);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<IEnumerable<EstadoTitulo>>(this, valor => estadosSelecionados = valor));
        builder.AddAttribute(8, "ValueExpression", (Expression<Func<IEnumerable<EstadoTitulo>>>)(() => estadosSelecionados));
        // Items arrive as dynamic, so each one is cast back to EstadoTitulo before ToStringF gives
        // its display text.
        builder.AddAttribute(9, "Template", (RenderFragment<dynamic>)(item => texto => texto.AddContent(0, ((EstadoTitulo)item).ToStringF())));
        builder.CloseComponent();
    }

    /// <summary>
    /// Text filter on a path of Titulo, which the server filters, that is not a member of
    /// TituloDto: the grid drops a filter on such a path, so the column gets the expression as its
    /// custom filter.
    /// </summary>
    void RenderFiltroTexto(RenderTreeBuilder builder, RadzenDataGridColumn<TituloDto> coluna, string caminho)
    {
        builder.OpenComponent<RadzenTextBox>(0);
        builder.AddAttribute(1, "Style", "width:100%;");
        builder.AddAttribute(2, "Change", EventCallback.Factory.Create<string>(this, texto => FiltroTextoChanged(coluna, caminho, texto)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a case-insensitive "contains" filter on the given path. For example, " Maria " on
    /// Cliente.Nome becomes Cliente.Nome.ToLower().Contains("maria"). Null, empty or blank text
    /// clears the filter, and the grid reloads in both cases.
    /// </summary>
    private async Task FiltroTextoChanged(RadzenDataGridColumn<TituloDto> column, string caminho, string texto)
    {
        // Backslashes and quotes are escaped, so the text stays one string literal.
        var valor = texto?.Trim().ToLower().Replace("\\", "\\\\").Replace("\"", "\\\"");
        await column.SetCustomFilterExpressionAsync(string.IsNullOrEmpty(valor) ? "" : $"{caminho}.ToLower().Contains(\"{valor}\")");
        await grid.RefreshDataAsync();
    }

    /// <summary>
    /// Tri-state checkbox for the Vencido filter. ValueChanged stores the value in filtroVencido,
    /// which FiltroVencidoChanged reads to build or clear the column's custom filter.
    /// </summary>
    void RenderFiltroVencido(RenderTreeBuilder builder, RadzenDataGridColumn<TituloDto> coluna)
    {
        builder.OpenComponent<RadzenCheckBox<bool?>>(0);
        builder.AddAttribute(1, "TriState", true);
        builder.AddAttribute(2, "Change", EventCallback.Factory.Create<bool?>(this, args => FiltroVencidoChanged(coluna)));
        builder.AddAttribute(3, "Value", filtroVencido);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool?>(this, valor => filtroVencido = valor));
        builder.AddAttribute(5, "ValueExpression", (Expression<Func<bool?>>)(() => filtroVencido));
        builder.CloseComponent();
    }
}
