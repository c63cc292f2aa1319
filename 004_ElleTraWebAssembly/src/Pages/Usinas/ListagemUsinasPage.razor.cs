/*
 * Shows a paged, filterable grid of power-plant installations that is visible only to
 * authenticated users. It lets the user select rows, edit or delete the selected installation, and
 * keep grid layout preferences in browser local storage. The grid asks LoadData for each page, and
 * LoadData passes sort, filter and paging values to instalacaoManager. The fields lista and Count
 * hold the page that comes back. The fields tiposSelecionados and grid are shared between the
 * render methods, the checkbox handlers and the edit and delete actions. On initialization, saved
 * settings are read before the first render so that the stored page size applies to the first
 * request.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Extensions;
using ElleTra.WebAssembly.Pages.Clientes;
using ElleTra.WebAssembly.Pages.Instalacoes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Pages.Usinas
{
    [Route("/usinas")]
    public class ListagemUsinasPage : ComponentBase
    {
        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private DialogService radzenDialog { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private Infra.Client.Services.Notifications.IToastNotification toast { get; set; }
        [Inject]
        public IInstalacaoManager instalacaoManager { get; set; }
        private LoadingDialog loadingDialog;
        /// <summary>
        /// Neither variant nor configsOpen is read anywhere in the code shown.
        /// </summary>
        private Variant variant;
        private bool configsOpen;
        /// <summary>
        /// Total number of matching records on the server, as opposed to the rows on this page. The
        /// grid's pager uses it to work out the page count.
        /// </summary>
        private int Count;
        /// <summary>
        /// Rows per page. It starts at 20, is replaced by a stored PageSize in LoadGridSettings,
        /// and is changed by the page-size dropdown in the options popup.
        /// </summary>
        private int itensPagina = 20;
        // Used in markup
        private RadzenDataGrid<InstalacaoDto> grid;
        /// <summary>
        /// Rows the user has selected, which may span several pages. A null value means nothing is
        /// selected, and the toolbar buttons disable themselves in that case.
        /// </summary>
        private System.Collections.Generic.IList<InstalacaoDto> tiposSelecionados;
        /// <summary>
        /// Holds only the current page returned by the server, not the whole data set.
        /// </summary>
        private System.Collections.Generic.List<InstalacaoDto> lista;
        private RadzenButton btnOptions;
        private RadzenPopup popOptions;
        private DataGridSettings dataGridSettings;

        /// <summary>
        /// Any assignment of a different settings object, for example from the grid's
        /// SettingsChanged callback, schedules a save to local storage. Assigning the same
        /// reference does nothing, so repeated notifications with the same object do not write
        /// again.
        /// </summary>
        private DataGridSettings DataGridSettings
        {
            get { return dataGridSettings; }
            set
            {
                if (dataGridSettings != value)
                {
                    dataGridSettings = value;
                    InvokeAsync(SaveGridSettings);
                }
            }
        }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Loading here, before the first render, lets RenderizarGrid pass the stored PageSize
            // and Settings on the grid's first render instead of the defaults.
            await LoadGridSettings();
        }
        /// <summary>
        /// Dialog sizing shared by the add and edit installation dialogs. AbrirCliente uses
        /// UiConfigs.DialogOptions instead.
        /// </summary>
        DialogOptions dOpt = new DialogOptions
        {
            Resizable = true,
            Draggable = true,
            Width = "90vw",
            Height = "80vh",
            Style = "min-width: 50vw;min-height: 60vh;",

        };

        /// <summary>
        /// The grid calls this for every page, sort or filter change. It turns the grid's arguments
        /// into a server query and stores the result in lista and Count, which the next render
        /// passes back to the grid.
        /// </summary>
        async Task LoadData(LoadDataArgs args)
        {
            try
            {
                // Skip and Top come from the pager. For example, page 3 with 20 rows per page
                // gives Skip 40 and Take 20. The filter string combines the column filters using
                // the And/Or operator chosen in the options popup.
                var request = new BasePagedQuery
                {
                    Ordenacao = args.OrderBy,
                    Busca = args.FiltersString(grid.LogicalFilterOperator),
                    Skip = args.Skip,
                    Take = args.Top
                };
                var response = await instalacaoManager.ObterUsinasPaginadasAsync(request);
                // On failure, each server message is shown as an error toast. lista and Count keep
                // their previous values, so the grid keeps showing the last page that loaded.
                if (!response.Succeeded)
                {
                    response.Messages.ForEach(async m =>
                    {
                        await toast.ShowError(m);
                    });
                    return;
                }
                if (response.Succeeded)
                {
                    lista = response.Data.Itens.ToList();
                    Count = response.Data.Total;
                }

                return;
            }
            catch (Exception e)
            {
                // Exceptions from the request are shown to the user as a toast and are not
                // rethrown to the grid.
                await toast.ShowError(e.Message);
            }
        }
        /// <summary>
        /// Double-clicking a row replaces any selection with just that row and then opens it for
        /// editing. EditarInstalacao always works on the first selected item.
        /// </summary>
        async Task RowDoubleClick(InstalacaoDto item)
        {
            tiposSelecionados = new System.Collections.Generic.List<InstalacaoDto> { item };
            await EditarInstalacao();
        }
        /// <summary>
        /// Toggles one row in the selection by matching Id rather than by reference, so a DTO
        /// object from a reloaded page still matches. When there is no selection yet, the method
        /// starts a new list and also marks the row as selected in the grid. The task returned by
        /// SelectRow is not awaited.
        /// </summary>
        private void CheckTipoInstalacaoChange(InstalacaoDto cliente)
        {
            if (tiposSelecionados != null)
            {
                if (tiposSelecionados.Any(x => x.Id == cliente.Id))
                {
                    // Removes the stored instance with the same Id. Passing the new object would
                    // fail to match by reference.
                    tiposSelecionados.Remove(tiposSelecionados.FirstOrDefault(x => x.Id == cliente.Id));
                }
                else
                {
                    tiposSelecionados.Add(cliente as InstalacaoDto);
                }
            }
            else
            {
                tiposSelecionados = new System.Collections.Generic.List<InstalacaoDto> { cliente };
                _ = grid.SelectRow(cliente, true);
            }
            
        }
        private async System.Threading.Tasks.Task AdicionarInstalacao()
        {

            // Opens the installation form with no InstalacaoId, so the form is in create mode. The
            // grid reloads after the dialog closes, whatever the dialog returns.
            var result = await radzenDialog.OpenAsync<InstalacaoPage>($"Novo TipoInstalacao", null, options: dOpt);
            await grid.RefreshDataAsync();
            return;
        }
        private async System.Threading.Tasks.Task EditarInstalacao()
        {
            // Only the first selected installation is edited, even when several are selected.
            if (tiposSelecionados != null && tiposSelecionados[0] != null)
            {
                // The dialog title shows the installation number, and InstalacaoId tells the form
                // which record to load. The grid reloads afterwards so that changes appear.
                var result = await radzenDialog.OpenAsync<InstalacaoPage>($"Editar Instalacao: {tiposSelecionados[0].NumeroInstalacao}",
                                 new Dictionary<string, object> { { "InstalacaoId", tiposSelecionados[0].Id } }, options: dOpt);
                await grid.RefreshDataAsync();
            }

        }
        /// <summary>
        /// Deletes the first selected installation after the user confirms. The finally block
        /// closes the loading dialog on every path, including cancel, failure and exception.
        /// </summary>
        private async Task ExcluirInstalacao()
        {
            try
            {
                if (tiposSelecionados != null && tiposSelecionados[0] != null)
                {

                    var result = await radzenDialog.Confirm($"As transações efetuadas vinculadas a essa instalação serão mantidas. Tem certeza que deseja prosseguir?", "Confirma exclusão?", new ConfirmOptions() { OkButtonText = "Sim", CancelButtonText = "Não" });
                    // Confirm returns a nullable bool. Comparing with true means that closing the
                    // dialog without choosing is handled the same as "Não".
                    if (result == true)
                    {
                        loadingDialog.Open();
                        // The Id is converted to int for the manager call. Convert.ToInt32 throws
                        // on a value outside the int range, and that exception is caught below and
                        // shown as a toast.
                        var response = await this.instalacaoManager.ExcluirAsync(Convert.ToInt32(tiposSelecionados[0].Id));
                        if (!response.Succeeded)
                        {
                            response.Messages.ForEach(async msg =>
                            {
                                await toast.ShowError(msg);
                            });
                            return;
                        }
                        // Clearing the selection before the refresh disables the Editar and
                        // Excluir buttons, so they do not refer to the deleted row.
                        tiposSelecionados = null;
                        await grid.RefreshDataAsync();
                        return;
                    }
                    return;
                }
                // This point is reached only when nothing is selected. The earlier branches all
                // return.
                await toast.ShowWarning("Nenhuma instalação selecionada.");
            }
            catch (Exception e)
            {
                await toast.ShowError(e.Message);
            }
            finally
            {
                loadingDialog.Close();
            }

        }
        /// <summary>
        /// Opens the client linked to the given installation, using its ClienteId, and then reloads
        /// the grid so that a changed client name appears in the Cliente column.
        /// </summary>
        private async Task AbrirCliente(InstalacaoDto instalacao)
        {
            var result = await radzenDialog.OpenAsync<ClientePage>($"Editar Cliente: {instalacao.ClienteNome}",
                                new Dictionary<string, object> { { "ClienteId", instalacao.ClienteId } }, UiConfigs.DialogOptions);
            await grid.RefreshDataAsync();
        }
        /// <summary>
        /// Column filter values and custom filter expressions are cleared before serializing, so
        /// only layout data such as order, width, visibility and page size is stored. This clears
        /// them on the same settings object the grid holds.
        /// </summary>
        async Task SaveGridSettings()
        {
            if (DataGridSettings != null)
            {
                foreach (DataGridColumnSettings column in DataGridSettings.Columns)
                {
                    column.FilterValue = null;
                    column.CustomFilterExpression = null;
                }
                // Settings are stored as JSON in localStorage under the key given by
                // this.ToString(). LoadGridSettings reads from the same key.
                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), System.Text.Json.JsonSerializer.Serialize(DataGridSettings));
            }
        }
        async Task LoadGridSettings()
        {
            Console.WriteLine($"ListagemClientesPage.razor.cs={this.ToString()}");
            // localStorage.getItem returns null for a missing key. The "null" string check also
            // skips a settings value that was saved as JSON null.
            var json = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());
            if (!string.IsNullOrEmpty(json) && json != "null")
            {
                // The value is assigned to the backing field rather than the property, so loading
                // does not start a save straight back to storage.
                dataGridSettings = System.Text.Json.JsonSerializer.Deserialize<DataGridSettings>(json);
                if (dataGridSettings.PageSize.HasValue)
                {
                    itensPagina = dataGridSettings.PageSize.Value;
                }
            }
        }
        /// <summary>
        /// The grid calls this to ask for initial settings. When nothing was stored, args is left
        /// unchanged and the grid keeps its own defaults.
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
            // The popup opens anchored to the settings button's element. That element is available
            // only after btnOptions has been captured during rendering. The returned task is not
            // awaited.
            popOptions.ToggleAsync(this.btnOptions.Element);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The whole grid sits inside AuthorizeView's authorized content. The
            // AuthenticationState it supplies is passed down to the toolbar, where the permission
            // checks use it.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment<AuthenticationState>)(state => stackBuilder =>
            {
                stackBuilder.OpenComponent<RadzenStack>(0);
                stackBuilder.AddComponentParameter(1, "Style", "height:100%");
                stackBuilder.AddComponentParameter(2, "ChildContent", (RenderFragment)(gridBuilder => RenderizarGrid(gridBuilder, state)));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The loading dialog is rendered outside AuthorizeView. ExcluirInstalacao opens and
            // closes it through the captured reference.
            builder.OpenComponent<LoadingDialog>(2);
            builder.AddComponentReferenceCapture(3, value => loadingDialog = (LoadingDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Looks only at the first Role claim and does a substring match on its value. For example,
        /// a value of "Instalacoes.Editar,Instalacoes.Excluir" passes both the "Instalacoes.Editar"
        /// and "Instalacoes.Excluir" checks. When there is no role claim, the result is false.
        /// </summary>
        private static bool PossuiPermissao(AuthenticationState state, string permissao)
        {
            return state.User.FindFirst(ClaimTypes.Role)?.Value.Contains(permissao) ?? false;
        }

        private void RenderizarGrid(RenderTreeBuilder builder, AuthenticationState state)
        {
            builder.OpenComponent<RadzenDataGrid<InstalacaoDto>>(0);
            builder.AddComponentParameter(1, "Density", Density.Compact);
            builder.AddComponentParameter(2, "Style", "width: 100%; height:100%");
            builder.AddComponentParameter(3, "LoadSettings", new Action<DataGridLoadSettingsEventArgs>(LoadSettings));
            // Data and Count come from the fields that LoadData fills. Because a LoadData callback
            // is set, the grid pages, sorts and filters on the server instead of in memory.
            builder.AddComponentParameter(4, "Data", (IEnumerable<InstalacaoDto>)lista);
            builder.AddComponentParameter(5, "PageSize", itensPagina);
            builder.AddComponentParameter(6, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<InstalacaoDto>>(this, args => RowDoubleClick(args.Data)));
            builder.AddComponentParameter(7, "AllowPaging", true);
            builder.AddComponentParameter(8, "AllowSorting", true);
            builder.AddComponentParameter(9, "AllowFiltering", true);
            builder.AddComponentParameter(10, "AllowRowSelectOnRowClick", true);
            builder.AddComponentParameter(11, "SelectionMode", DataGridSelectionMode.Multiple);
            builder.AddComponentParameter(12, "AllowColumnResize", true);
            builder.AddComponentParameter(13, "FilterMode", FilterMode.Advanced);
            builder.AddComponentParameter(14, "AllowColumnPicking", true);
            builder.AddComponentParameter(15, "Count", Count);
            builder.AddComponentParameter(16, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
            builder.AddComponentParameter(17, "ColumnsShowingText", "Colunas");
            builder.AddComponentParameter(18, "EmptyText", "sem registros");
            builder.AddComponentParameter(19, "ColumnsPickerMaxSelectedLabels", 5);
            builder.AddComponentParameter(20, "AllColumnsText", "Todas");
            // Settings is two-way: the grid reports layout changes through SettingsChanged, which
            // goes through the DataGridSettings setter and so saves to local storage.
            builder.AddComponentParameter(21, "Settings", DataGridSettings);
            builder.AddComponentParameter(22, "SettingsChanged", EventCallback.Factory.Create<DataGridSettings>(this, value => DataGridSettings = value));
            // Selection is two-way as well. The grid's own row-click selection writes back to
            // tiposSelecionados, the same list that the checkbox column toggles.
            builder.AddComponentParameter(23, "Value", tiposSelecionados);
            builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<IList<InstalacaoDto>>(this, value => tiposSelecionados = value));
            builder.AddComponentParameter(25, "HeaderTemplate", (RenderFragment)(headerBuilder => RenderizarCabecalho(headerBuilder, state)));
            builder.AddComponentParameter(26, "Columns", (RenderFragment)RenderizarColunas);
            // The captured grid reference is used by LoadData for the filter operator, by the
            // refresh calls after each dialog, and by the options popup.
            builder.AddComponentReferenceCapture(27, value => grid = (RadzenDataGrid<InstalacaoDto>)value);
            builder.CloseComponent();
        }

        private void RenderizarCabecalho(RenderTreeBuilder builder, AuthenticationState state)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(2, "Style", "max-height:30px;");
            builder.AddComponentParameter(3, "Gap", "1rem");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(toolbar =>
            {
                // Editar and Excluir appear only for users whose role claim contains the matching
                // permission text. Both are disabled when the selection is null or empty.
                if (PossuiPermissao(state, "Instalacoes.Editar"))
                {
                    toolbar.OpenComponent<RadzenButton>(0);
                    toolbar.AddComponentParameter(1, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarInstalacao));
                    toolbar.AddComponentParameter(2, "Size", ButtonSize.Small);
                    toolbar.AddComponentParameter(3, "Disabled", tiposSelecionados == null || !(tiposSelecionados.Count > 0));
                    toolbar.AddComponentParameter(4, "Icon", "edit");
                    toolbar.AddComponentParameter(5, "Text", "Editar");
                    toolbar.CloseComponent();
                }
                if (PossuiPermissao(state, "Instalacoes.Excluir"))
                {
                    toolbar.OpenComponent<RadzenButton>(6);
                    toolbar.AddComponentParameter(7, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExcluirInstalacao));
                    toolbar.AddComponentParameter(8, "Size", ButtonSize.Small);
                    toolbar.AddComponentParameter(9, "Disabled", tiposSelecionados == null || tiposSelecionados.Count <= 0);
                    toolbar.AddComponentParameter(10, "Icon", "remove");
                    toolbar.AddComponentParameter(11, "Text", "Excluir");
                    toolbar.CloseComponent();
                }

                // The settings button is always shown. Its captured reference is the anchor that
                // ToggleConfigs uses to position the popup.
                toolbar.OpenComponent<RadzenButton>(12);
                toolbar.AddComponentParameter(13, "Size", ButtonSize.Small);
                toolbar.AddComponentParameter(14, "Icon", "settings");
                toolbar.AddComponentParameter(15, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleConfigs));
                toolbar.AddComponentReferenceCapture(16, value => btnOptions = (RadzenButton)value);
                toolbar.CloseComponent();

                toolbar.OpenComponent<RadzenPopup>(17);
                // Lazy means the popup's content, and so RenderizarOpcoes, is not built until the
                // popup is first opened. By then the grid reference is available.
                toolbar.AddComponentParameter(18, "Lazy", true);
                toolbar.AddComponentParameter(19, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
                toolbar.AddComponentParameter(20, "ChildContent", (RenderFragment)RenderizarOpcoes);
                toolbar.AddComponentReferenceCapture(21, value => popOptions = (RadzenPopup)value);
                toolbar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderizarOpcoes(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Gap", "2");
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(options =>
            {
                options.OpenComponent<RadzenStack>(0);
                options.AddComponentParameter(1, "Gap", "1");
                options.AddComponentParameter(2, "ChildContent", (RenderFragment)(filterOptions =>
                {
                    filterOptions.OpenComponent<RadzenText>(0);
                    filterOptions.AddComponentParameter(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Operação entre filtros")));
                    filterOptions.CloseComponent();

                    filterOptions.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(2);
                    // The operator is written straight to the grid. It affects the next LoadData
                    // call, where FiltersString uses it to join the column filters with And or Or.
                    filterOptions.AddComponentParameter(3, "Value", grid.LogicalFilterOperator);
                    filterOptions.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, value => grid.LogicalFilterOperator = value));
                    filterOptions.AddComponentParameter(5, "ValueExpression", (System.Linq.Expressions.Expression<Func<LogicalFilterOperator>>)(() => grid.LogicalFilterOperator));
                    filterOptions.AddComponentParameter(6, "Items", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSelectBarItem>(0);
                        items.AddComponentParameter(1, "Value", (object)LogicalFilterOperator.And);
                        items.AddComponentParameter(2, "Text", "E");
                        items.CloseComponent();

                        items.OpenComponent<RadzenSelectBarItem>(3);
                        items.AddComponentParameter(4, "Value", (object)LogicalFilterOperator.Or);
                        items.AddComponentParameter(5, "Text", "OU");
                        items.CloseComponent();
                    }));
                    filterOptions.CloseComponent();
                }));
                options.CloseComponent();

                options.OpenComponent<RadzenFormField>(3);
                options.AddComponentParameter(4, "Text", "Registros por Página");
                options.AddComponentParameter(5, "Class", "mt-2");
                options.AddComponentParameter(6, "Variant", Variant.Text);
                options.AddComponentParameter(7, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenDropDown<int>>(0);
                    // The page-size choices are fixed. The value picked updates itensPagina, which
                    // is passed to the grid as PageSize on the next render.
                    field.AddComponentParameter(1, "Data", new int[] { 20, 40, 60, 80, 100 });
                    field.AddComponentParameter(2, "Value", (object)itensPagina);
                    field.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<int>(this, value => itensPagina = value));
                    field.AddComponentParameter(4, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => itensPagina));
                    field.CloseComponent();
                }));
                options.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderizarColunas(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(0);
            builder.AddComponentParameter(1, "Width", "60px");
            builder.AddComponentParameter(2, "Pickable", false);
            builder.AddComponentParameter(3, "Sortable", false);
            builder.AddComponentParameter(4, "Filterable", false);
            builder.AddComponentParameter(5, "HeaderTemplate", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenCheckBox<bool>>(0);
                header.AddComponentParameter(1, "TriState", false);
                // The header box shows as checked when any row of the current page is selected,
                // not only when all of them are. Contains compares the instances held in lista.
                header.AddComponentParameter(2, "Value", lista?.Any(i => tiposSelecionados != null && tiposSelecionados.Contains(i)) ?? false);
                header.AddComponentParameter(3, "Change", EventCallback.Factory.Create<bool>(this, (bool args) =>
                {
                    // Checking the header box selects a copy of the current page only, and
                    // unchecking clears the whole selection, including rows from other pages.
                    tiposSelecionados = args ? lista.ToList() : null;
                }));
                header.CloseComponent();
            }));
            builder.AddComponentParameter(6, "Template", (RenderFragment<InstalacaoDto>)(data => cell =>
            {
                cell.OpenComponent<RadzenCheckBox<bool>>(0);
                cell.AddComponentParameter(1, "TriState", false);
                // Each row checkbox matches by Id, so a row stays checked after the page reloads
                // with new DTO instances.
                cell.AddComponentParameter(2, "Value", tiposSelecionados != null && tiposSelecionados.Any(x => x.Id == data.Id));
                cell.AddComponentParameter(3, "Change", EventCallback.Factory.Create<bool>(this, (bool args) =>
                {
                    CheckTipoInstalacaoChange(data);
                    // Toggling the selection list does not notify the grid by itself, so
                    // StateHasChanged is called to re-render the row and header checkboxes and the
                    // toolbar buttons.
                    StateHasChanged();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(7);
            builder.AddComponentParameter(8, "Width", "80px");
            builder.AddComponentParameter(9, "Filterable", true);
            builder.AddComponentParameter(10, "Title", "ID");
            builder.AddComponentParameter(11, "Property", "Id");
            builder.AddComponentParameter(12, "FilterProperty", "Id");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(13);
            builder.AddComponentParameter(14, "Width", "8rem");
            builder.AddComponentParameter(15, "Filterable", true);
            builder.AddComponentParameter(16, "Title", "Nº Instalação");
            builder.AddComponentParameter(17, "Property", "NumeroInstalacao");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(18);
            builder.AddComponentParameter(19, "MinWidth", "300px");
            builder.AddComponentParameter(20, "Filterable", true);
            builder.AddComponentParameter(21, "Title", "Cliente");
            builder.AddComponentParameter(22, "Property", "ClienteNome");
            // The column shows the flattened ClienteNome, but filtering and sorting send the path
            // Cliente.Nome. That path is what appears in the query built by LoadData.
            builder.AddComponentParameter(23, "FilterProperty", "Cliente.Nome");
            builder.AddComponentParameter(24, "SortProperty", "Cliente.Nome");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(25);
            builder.AddComponentParameter(26, "Filterable", true);
            builder.AddComponentParameter(27, "Title", "Tipo Padrão");
            builder.AddComponentParameter(28, "Property", "TipoInstalacaoDescricao");
            // As with Cliente, the displayed text comes from the DTO field, while filter and sort
            // use the nested TipoInstalacao.Descricao path.
            builder.AddComponentParameter(29, "FilterProperty", "TipoInstalacao.Descricao");
            builder.AddComponentParameter(30, "SortProperty", "TipoInstalacao.Descricao");
            builder.CloseComponent();

            // The numeric columns can be neither sorted nor filtered. Quota Utilizada shows two
            // decimals, and the others are rounded to whole numbers.
            RenderizarColunaNumerica(builder, "Quota Utilizada(%)", "QuotaUtilizada", "{0:n2}");
            RenderizarColunaNumerica(builder, "GeracaoOferecia", "GeracaoOferecia", "{0:n0}");
            RenderizarColunaNumerica(builder, "Geracao Restante", "GeracaoRestante", "{0:n0}");
            RenderizarColunaNumerica(builder, "Saldo Atual", "SaldoAtual", "{0:n0}");
            RenderizarColunaNumerica(builder, "Perido Saldo GD", "PeridoSaldo", "{0:n0}");
        }

        /// <summary>
        /// Adds one fixed-width, read-only numeric column. The format string is applied per cell,
        /// so under an English culture 1234.56 with "{0:n0}" displays as "1,235", with a group
        /// separator.
        /// </summary>
        private static void RenderizarColunaNumerica(RenderTreeBuilder builder, string titulo, string propriedade, string formato)
        {
            builder.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(0);
            builder.AddComponentParameter(1, "Width", "8rem");
            builder.AddComponentParameter(2, "Sortable", false);
            builder.AddComponentParameter(3, "FormatString", formato);
            builder.AddComponentParameter(4, "Filterable", false);
            builder.AddComponentParameter(5, "Title", titulo);
            builder.AddComponentParameter(6, "Property", propriedade);
            builder.CloseComponent();
        }
    }
}
