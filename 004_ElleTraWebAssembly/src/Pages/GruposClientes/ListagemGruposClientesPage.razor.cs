/*
 * Lists customer groups in a server-paged Radzen data grid and lets the user create, edit or
 * delete them, showing each header button only when the user's role claim allows it. The grid
 * requests each page through LoadData, which sends the offset, size, order and filter text to the
 * group manager and stores the returned rows and total in lista and Count. Row checkboxes, grid
 * row clicks and double clicks all write the shared selecionados list, and the edit and delete
 * actions read its first entry. Grid layout settings are read from browser local storage before
 * the first render and written back whenever the grid reports a change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Features;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers;
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;
using ElleTra.WebAssembly.Pages.GruposClientes;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Text.Json;

namespace ElleTra.WebAssembly.Pages.GruposClientes
{
    [Route("/grupos-clientes")]
    public class ListagemGruposClientesPage : ComponentBase
    {
        [Inject]
        public IGrupoClienteManager grupoClienteManager { get; set; }
        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private DialogService radzenDialog { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private IToastNotification toast { get; set; }
        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree, so it is only usable
        /// after the first render; ExcluirGrupoCliente opens and closes it around the whole delete
        /// flow.
        /// </summary>
        LoadingDialog loadingDialog;
        /// <summary>
        /// Set by the reference capture on the grid; LoadData and the settings popup read and write
        /// its LogicalFilterOperator, so both depend on the grid having rendered once.
        /// </summary>
        RadzenDataGrid<GrupoClienteDto> grid;
        /// <summary>
        /// Null means nothing is selected. The Editar and Excluir buttons are disabled when it is
        /// null or empty, and the row checkboxes match entries by Id, not by reference.
        /// </summary>
        IList<GrupoClienteDto> selecionados;

        private Variant variant;

        /// <summary>
        /// Holds only the rows of the page currently shown, not the whole set; it stays null until
        /// the first successful LoadData.
        /// </summary>
        List<GrupoClienteDto> lista;
        RadzenButton? btnConfigs;
        Radzen.Blazor.RadzenPopup? popConfigs;
        /// <summary>
        /// Starts at 20, is replaced by a stored PageSize in LoadGridSettings, and feeds both the
        /// grid's PageSize and the page-size dropdown in the settings popup.
        /// </summary>
        private int itensPagina = 20;
        /// <summary>
        /// Total number of records on the server, not the rows in lista; the pager uses it, so a
        /// total of 95 with 20 per page gives 5 pages.
        /// </summary>
        int Count = 0;
        private DataGridSettings dataGridSettings;
        /// <summary>
        /// Every assignment through this property schedules a save to local storage on the
        /// renderer's context. Code that must not trigger a save, such as LoadGridSettings, writes
        /// the backing field directly.
        /// </summary>
        private DataGridSettings DataGridSettings {
            get => dataGridSettings;
            set {
                // The comparison is by reference, so assigning the same settings object again does
                // not start another save.
                if (dataGridSettings != value) {
                    dataGridSettings = value;
                    InvokeAsync(SaveGridSettings);
                }
            }
        }


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Runs before the first render, so the stored settings and page size are already in
            // place when the grid is first built and asks for them.
            await LoadGridSettings();
        }
        async Task ToogleConfigs()
        {
            // Both references come from the component captures in BuildRenderTree; the popup opens
            // anchored to the settings button's element.
            await popConfigs.ToggleAsync(btnConfigs.Element);
        }
        async Task LoadData(LoadDataArgs args)
        {

            // Maps the grid's request onto the paged query. For example, with page 3 at 20 rows
            // per page the grid passes Skip 40 and Top 20. The filter text combines the column
            // filters with the And/Or operator chosen in the popup.
            var paginacao = new BasePagedQuery
            {
                Ordenacao = args.OrderBy,
                Busca = args.FiltersString(grid.LogicalFilterOperator),
                Skip = args.Skip,
                Take = args.Top
            };
            var response = await grupoClienteManager.ObterPaginadosAsync(paginacao);
            // On failure each message is shown as an error toast, and lista and Count are left as
            // they were, so the grid keeps the previous page.
            if (!response.Succeeded)
            {
                response.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }

            if (response.Succeeded)
            {
                lista = response.Data.Itens.ToList();
                Count = response.Data.Total;
            }

        }

        /// <summary>
        /// Double-clicking replaces any existing selection with just this row, so the editor opens
        /// for the clicked group and not for an earlier checked one.
        /// </summary>
        async Task RowDoubleClick(GrupoClienteDto item)
        {
            selecionados = new List<GrupoClienteDto> { item };
            await EditarGrupoCliente();
        }
        /// <summary>
        /// Toggles one group in the selection by Id. For example, with [1] selected, checking 2
        /// gives [1, 2], and checking 1 again gives [2]. An emptied list stays empty rather than
        /// becoming null.
        /// </summary>
        void CheckGrupoClienteChange(GrupoClienteDto cliente)
        {
            if (selecionados == null)
            {
                selecionados = new List<GrupoClienteDto> { cliente };
                // Only the very first selection also marks the row in the grid. The returned task
                // is not awaited because the method is not async.
                _ = grid.SelectRow(cliente);
            }
            else
            {
                if (selecionados.Any(x => x.Id == cliente.Id))
                {
                    // Removes the instance that is already stored, which may be a different object
                    // with the same Id than the one passed in.
                    selecionados.Remove(selecionados.FirstOrDefault(x => x.Id == cliente.Id));
                }
                else
                {
                    selecionados.Add(cliente);
                }
            }
        }

        async Task AdicionarGrupoCliente()
        {
            var result = await radzenDialog.OpenAsync<GrupoClientePage>("Novo grupo de clientes", null,
                                                    UiConfigs.DialogOptions);

            // The grid is refreshed whenever the dialog closes with a bool, whether true or false;
            // any other result, such as closing without a value, leaves the grid as it is.
            if (result is bool)
            {
                var retorno = (bool)result;
                await grid.RefreshDataAsync();
            }
        }
        async Task EditarGrupoCliente()
        {
            // Only the first selected group is edited, even when several are checked; its Id is
            // passed to the dialog as the GrupoClienteId parameter.
            if (selecionados != null && selecionados[0] != null)
            {
                var result = await radzenDialog.OpenAsync<GrupoClientePage>($"Editar grupo de clientes: {selecionados[0].Nome}",
                    new Dictionary<string, object>() { { "GrupoClienteId", selecionados[0].Id } },
                                                            UiConfigs.DialogOptions);

                if (result is bool)
                {
                    var retorno = (bool)result;
                    // Reloads the page only when the dialog reports true, so cancelling the edit
                    // does not refetch data.
                    if (retorno) await grid.RefreshDataAsync();

                }
            }
        }
        async Task ExcluirGrupoCliente()
        {
            // Opened before the confirmation and closed in the finally block, so every exit path
            // closes it: declined confirmation, failed delete, early return or exception.
            loadingDialog.Open();
            try
            {
                if (selecionados != null && selecionados[0] != null)
                {
                    var confirm = await radzenDialog.Confirm("Todos os clientes vinculados a este grupo serão desvinculados. Tem certeza que deseja prosseguir?", "Confirma exclusão?", new ConfirmOptions() { OkButtonText = "Sim", CancelButtonText = "Não" });
                    // The confirm result is null when the dialog is dismissed, which counts as a
                    // refusal.
                    if (confirm != null && (bool)confirm)
                    {
                        // Only the first selected group is deleted, even when several rows are
                        // checked.
                        var result = await grupoClienteManager.ExcluirAsync(selecionados[0].Id);
                        if (!result.Succeeded)
                        {
                            result.Messages.ForEach(async msg => await toast.ShowError(msg));
                            return;
                        }
                        // Clearing the selection after a successful delete disables the Editar and
                        // Excluir buttons until something is selected again.
                        selecionados = null;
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

        async Task SaveGridSettings()
        {
            if (DataGridSettings != null)
            {
                // Filter values are cleared on the same settings object the grid holds before it
                // is serialized, so the stored JSON keeps the layout but never carries active
                // filter values.
                foreach (var column in DataGridSettings.Columns)
                {
                    column.FilterValue = null;
                    column.CustomFilterExpression = null;
                }
                // The storage key is the component's ToString, which without an override is the
                // full type name, so each page class has its own entry.
                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
            }
        }
        async Task LoadGridSettings()
        {
            Console.WriteLine($"LoadGridSettings assembly={this.ToString()}");
            // getItem yields null for a missing key, and a null settings value serialized earlier
            // would be stored as the text "null"; both cases leave the defaults in place.
            var settings = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());
            if (!string.IsNullOrEmpty(settings) && settings != "null")
            {
                // Writes the backing field, not the property, so loading does not immediately save
                // the same settings back to storage.
                dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(settings);
                if (dataGridSettings.PageSize.HasValue)
                {
                    itensPagina = dataGridSettings.PageSize.Value;
                }
            }
        }
        /// <summary>
        /// Wired to the grid's LoadSettings event; when nothing is stored it leaves args untouched,
        /// so the grid keeps its own defaults.
        /// </summary>
        private void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            if (DataGridSettings != null)
            {
                args.Settings = DataGridSettings;
            }
        }

        /// <summary>
        /// Builds the markup by hand. Each sequence number is a fixed literal tied to its place in
        /// the code, which lets Blazor diff renders correctly, so new entries need numbers that are
        /// not reused elsewhere.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(context => conteudo =>
            {
                // Checks only the first Role claim, and by substring. For example, a role value
                // "Admin;GruposClientes.Editar" grants "GruposClientes.Editar". With no role claim
                // the result is false and the button is hidden.
                bool TemPermissao(string permissao) =>
                    context.User.FindFirst(ClaimTypes.Role)?.Value.Contains(permissao) ?? false;

                conteudo.OpenComponent<RadzenStack>(2);
                conteudo.AddAttribute(3, "Style", "height:100%");
                conteudo.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<RadzenDataGrid<GrupoClienteDto>>(5);
                    stack.AddAttribute(6, "Density", Density.Compact);
                    stack.AddAttribute(7, "Style", "width: 100%; height:100%");
                    stack.AddAttribute(8, "LoadSettings", new Action<DataGridLoadSettingsEventArgs>(LoadSettings));
                    // Only the current page from lista is passed; paging, sorting and filtering
                    // are done on the server through LoadData, using Count for the total.
                    stack.AddAttribute(9, "Data", (IEnumerable<GrupoClienteDto>)lista);
                    stack.AddAttribute(10, "PageSize", itensPagina);
                    stack.AddAttribute(11, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<GrupoClienteDto>>(this, args => RowDoubleClick(args.Data)));
                    stack.AddAttribute(12, "AllowPaging", true);
                    stack.AddAttribute(13, "AllowSorting", true);
                    stack.AddAttribute(14, "AllowFiltering", true);
                    stack.AddAttribute(15, "AllowRowSelectOnRowClick", true);
                    stack.AddAttribute(16, "SelectionMode", DataGridSelectionMode.Multiple);
                    stack.AddAttribute(17, "AllowColumnResize", true);
                    stack.AddAttribute(18, "FilterMode", FilterMode.Advanced);
                    stack.AddAttribute(19, "AllowColumnPicking", true);
                    stack.AddAttribute(20, "Count", Count);
                    stack.AddAttribute(21, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
                    stack.AddAttribute(22, "ColumnsShowingText", "Colunas");
                    stack.AddAttribute(23, "EmptyText", "sem registros");
                    stack.AddAttribute(24, "ColumnsPickerMaxSelectedLabels", 5);
                    stack.AddAttribute(25, "AllColumnsText", "Todas");
                    stack.AddAttribute(26, "Settings", DataGridSettings);
                    // Goes through the DataGridSettings setter, so each layout change reported by
                    // the grid is saved to local storage.
                    stack.AddAttribute(27, "SettingsChanged", EventCallback.Factory.Create<DataGridSettings>(this, value => { DataGridSettings = value; }));
                    stack.AddAttribute(28, "Value", selecionados);
                    // Row clicks select through the grid itself, and the grid's new list replaces
                    // selecionados, including the list built by the checkboxes.
                    stack.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<IList<GrupoClienteDto>>(this, value => { selecionados = value; }));
                    stack.AddAttribute(30, "HeaderTemplate", (RenderFragment)(cabecalho =>
                    {
                        cabecalho.OpenComponent<RadzenStack>(31);
                        cabecalho.AddAttribute(32, "Orientation", Orientation.Horizontal);
                        cabecalho.AddAttribute(33, "Gap", "1rem");
                        cabecalho.AddAttribute(34, "Style", "max-height:30px;");
                        cabecalho.AddAttribute(35, "ChildContent", (RenderFragment)(botoes =>
                        {
                            if (TemPermissao("GruposClientes.Cadastrar"))
                            {
                                botoes.OpenComponent<RadzenButton>(36);
                                botoes.AddAttribute(37, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AdicionarGrupoCliente));
                                botoes.AddAttribute(38, "Icon", "add_circle");
                                botoes.AddAttribute(39, "Text", "Novo");
                                botoes.CloseComponent();
                            }
                            if (TemPermissao("GruposClientes.Editar"))
                            {
                                botoes.OpenComponent<RadzenButton>(40);
                                botoes.AddAttribute(41, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarGrupoCliente));
                                // Evaluated on each render, so the button becomes enabled only
                                // after a render that follows a selection change.
                                botoes.AddAttribute(42, "Disabled", selecionados == null || !(selecionados.Count > 0));
                                botoes.AddAttribute(43, "Icon", "edit");
                                botoes.AddAttribute(44, "Text", "Editar");
                                botoes.CloseComponent();
                            }
                            if (TemPermissao("GruposClientes.Excluir"))
                            {
                                botoes.OpenComponent<RadzenButton>(45);
                                botoes.AddAttribute(46, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExcluirGrupoCliente));
                                botoes.AddAttribute(47, "Disabled", selecionados == null || !(selecionados.Count > 0));
                                botoes.AddAttribute(48, "Icon", "remove");
                                botoes.AddAttribute(49, "Text", "Excluir");
                                botoes.CloseComponent();
                            }
                            botoes.OpenComponent<RadzenButton>(50);
                            botoes.AddAttribute(51, "Icon", "settings");
                            botoes.AddAttribute(52, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ToogleConfigs));
                            // The captured button is the anchor that ToogleConfigs passes to the
                            // popup.
                            botoes.AddComponentReferenceCapture(53, referencia => btnConfigs = (RadzenButton)referencia);
                            botoes.CloseComponent();

                            botoes.OpenComponent<Radzen.Blazor.RadzenPopup>(55);
                            // Lazy defers rendering the popup's content until it opens, and by
                            // then the grid reference used by the select bar below has been
                            // captured.
                            botoes.AddAttribute(56, "Lazy", true);
                            botoes.AddAttribute(57, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
                            botoes.AddAttribute(58, "ChildContent", (RenderFragment)(popup =>
                            {
                                popup.OpenComponent<RadzenCard>(59);
                                popup.AddAttribute(60, "Class", "px-3 py-2 shadow border-dark");
                                popup.AddAttribute(61, "MinWidth", "300px");
                                popup.AddAttribute(62, "ChildContent", (RenderFragment)(card =>
                                {
                                    card.OpenComponent<RadzenText>(63);
                                    card.AddAttribute(64, "Text", "Operação entre filtros");
                                    card.CloseComponent();

                                    card.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(66);
                                    card.AddAttribute(67, "Value", grid.LogicalFilterOperator);
                                    // Changing the operator only updates the grid's property; the
                                    // new value takes effect the next time LoadData builds the
                                    // filter text.
                                    card.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, value => { grid.LogicalFilterOperator = value; }));
                                    card.AddAttribute(69, "ValueExpression", (Expression<Func<LogicalFilterOperator>>)(() => grid.LogicalFilterOperator));
                                    card.AddAttribute(70, "Items", (RenderFragment)(itens =>
                                    {
                                        itens.OpenComponent<RadzenSelectBarItem>(71);
                                        itens.AddAttribute(72, "Value", (object)LogicalFilterOperator.And);
                                        itens.AddAttribute(73, "Text", "E");
                                        itens.CloseComponent();
                                        itens.OpenComponent<RadzenSelectBarItem>(75);
                                        itens.AddAttribute(76, "Value", (object)LogicalFilterOperator.Or);
                                        itens.AddAttribute(77, "Text", "OU");
                                        itens.CloseComponent();
                                    }));
                                    card.CloseComponent();

                                    card.OpenComponent<RadzenFormField>(79);
                                    card.AddAttribute(80, "Text", "Registros por Página");
                                    card.AddAttribute(81, "Class", "mt-2");
                                    card.AddAttribute(82, "Variant", Variant.Outlined);
                                    card.AddAttribute(83, "ChildContent", (RenderFragment)(campo =>
                                    {
                                        campo.OpenComponent<RadzenDropDown<int>>(84);
                                        // A stored page size outside this list still applies to
                                        // the grid but has no matching dropdown entry.
                                        campo.AddAttribute(85, "Data", new int[] { 20, 40, 60, 80, 100 });
                                        campo.AddAttribute(86, "Value", itensPagina);
                                        // The new size reaches the grid through the PageSize
                                        // attribute on the next render.
                                        campo.AddAttribute(87, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { itensPagina = value; }));
                                        campo.AddAttribute(88, "ValueExpression", (Expression<Func<int>>)(() => itensPagina));
                                        campo.CloseComponent();
                                    }));
                                    card.CloseComponent();
                                }));
                                popup.CloseComponent();
                            }));
                            botoes.AddComponentReferenceCapture(89, referencia => popConfigs = (Radzen.Blazor.RadzenPopup)referencia);
                            botoes.CloseComponent();
                        }));
                        cabecalho.CloseComponent();
                    }));
                    stack.AddAttribute(90, "Columns", (RenderFragment)(colunas =>
                    {
                        colunas.OpenComponent<RadzenDataGridColumn<GrupoClienteDto>>(91);
                        colunas.AddAttribute(92, "Width", "60px");
                        colunas.AddAttribute(93, "Pickable", false);
                        colunas.AddAttribute(94, "Sortable", false);
                        colunas.AddAttribute(95, "Filterable", false);
                        colunas.AddAttribute(96, "HeaderTemplate", (RenderFragment)(titulo =>
                        {
                            titulo.OpenComponent<RadzenCheckBox<bool>>(97);
                            titulo.AddAttribute(98, "TriState", false);
                            // Checked when any row on the current page is in the selection. This
                            // uses Contains, which compares objects, not Ids as the row checkboxes
                            // do.
                            titulo.AddAttribute(99, "Value", lista?.Any(i => selecionados != null && selecionados.Contains(i)) ?? false);
                            // Checking selects a copy of the current page only; unchecking clears
                            // the whole selection to null, including rows from other pages.
                            titulo.AddAttribute(100, "Change", EventCallback.Factory.Create<bool>(this, args => { selecionados = args ? lista.ToList() : null; }));
                            titulo.CloseComponent();
                        }));
                        colunas.AddAttribute(101, "Template", (RenderFragment<GrupoClienteDto>)(data => celula =>
                        {
                            celula.OpenComponent<RadzenCheckBox<bool>>(102);
                            celula.AddAttribute(103, "TriState", false);
                            // A row counts as selected when any selected entry has the same Id, so
                            // a selection kept from an earlier load still marks matching rows
                            // after a refresh.
                            celula.AddAttribute(104, "Value", selecionados != null && selecionados.Any(x => x.Id == data.Id));
                            celula.AddAttribute(105, "Change", EventCallback.Factory.Create<bool>(this, args =>
                            {
                                CheckGrupoClienteChange(data);
                                // Forces a render so the header checkbox and the Disabled state of
                                // the Editar and Excluir buttons reflect the new selection.
                                StateHasChanged();
                            }));
                            celula.CloseComponent();
                        }));
                        colunas.CloseComponent();

                        colunas.OpenComponent<RadzenDataGridColumn<GrupoClienteDto>>(107);
                        colunas.AddAttribute(108, "Width", "80px");
                        colunas.AddAttribute(109, "Filterable", true);
                        colunas.AddAttribute(110, "Title", "ID");
                        colunas.AddAttribute(111, "Property", "Id");
                        colunas.AddAttribute(112, "FilterProperty", "Id");
                        colunas.CloseComponent();

                        colunas.OpenComponent<RadzenDataGridColumn<GrupoClienteDto>>(114);
                        colunas.AddAttribute(115, "MinWidth", "300px");
                        colunas.AddAttribute(116, "Filterable", true);
                        colunas.AddAttribute(117, "Title", "Nome");
                        colunas.AddAttribute(118, "Property", "Nome");
                        colunas.CloseComponent();
                    }));
                    // Assigns grid, which LoadData and the settings popup rely on; it is set only
                    // after this render completes.
                    stack.AddComponentReferenceCapture(119, referencia => grid = (RadzenDataGrid<GrupoClienteDto>)referencia);
                    stack.CloseComponent();
                }));
                conteudo.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<LoadingDialog>(121);
            // Rendered outside the AuthorizeView, so the loading dialog is available no matter
            // what the user's role allows.
            builder.AddComponentReferenceCapture(122, referencia => loadingDialog = (LoadingDialog)referencia);
            builder.CloseComponent();
        }
    }
}
