/*
 * A Blazor page at /grupos-usuarios that lists user groups in a Radzen data grid, with paging,
 * sorting and filtering done on the server. Its render tree is built by hand: an AuthorizeView
 * wraps a stack that holds the grid, and the header buttons appear according to the user's Role
 * claim. When the grid raises LoadData, the handler builds a BasePagedQuery, calls
 * grupoUsuarioManager, and stores the page and total in lista and Count. Those fields feed back
 * into the grid's attributes. The selection lives in selecionados, which the grid binding, the
 * checkbox column and the edit and delete actions all share. Grid settings are loaded from browser
 * localStorage before the first render and saved back whenever the grid reports a change.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MediatR;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers;
using ElleTra.Shared.Wrapper;
using ElleTra.WebAssembly.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Timers;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using System.Text.Json;
using ElleTra.Domain.Entities;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Pages.GruposUsuarios
{
    [Route("/grupos-usuarios")]
    public class ListagemGruposUsuariosPage : ComponentBase
    {
        [Inject]
        public IGrupoUsuarioManager grupoUsuarioManager { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is null until the first render.
        /// ExcluirGrupoUsuario opens and closes it around the whole delete flow.
        /// </summary>
        LoadingDialog? loadingDialog;

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }


        Variant variant;
        bool configsOpen = false;
        /// <summary>
        /// Total record count from the last successful LoadData. It is passed to the grid as Count
        /// so the pager works from the server total rather than from the size of lista.
        /// </summary>
        int Count;
        RadzenDataGrid<GrupoUsuarioDto> grid = default!;
        /// <summary>
        /// Null means nothing is selected. The grid's Value binding, the checkbox column and the
        /// button Disabled checks all read this list. Edit and delete act only on index 0.
        /// </summary>
        IList<GrupoUsuarioDto>? selecionados = null;

        /// <summary>
        /// Holds only the current page of results and stays null until the first load.
        /// </summary>
        List<GrupoUsuarioDto> lista;
        RadzenButton btnOptions = default!;
        RadzenPopup popupOptions = default!;

        /// <summary>
        /// Defaults to 20. LoadGridSettings replaces it with a saved PageSize, and the options
        /// popup offers 20, 40, 60, 80 or 100.
        /// </summary>
        private int itensPagina = 20;
        /// <summary>
        /// LoadGridSettings writes to this backing field directly so that restoring settings does
        /// not trigger a save through the property setter.
        /// </summary>
        private DataGridSettings dataGridSettings;

        DialogOptions dialogOptions2 = new DialogOptions()
        {
            AutoFocusFirstElement = true,
            Draggable = true,
        };

        /// <summary>
        /// The grid assigns this through SettingsChanged. The setter saves only when the reference
        /// changes, and InvokeAsync queues SaveGridSettings without awaiting it, so the setter
        /// returns at once.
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
        /// Settings are read before the first render so the grid gets its saved Settings and
        /// PageSize on that render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadGridSettings();
        }

        /// <summary>
        /// The grid calls this on every page, sort or filter change. OrderBy, the filter string
        /// built with the current LogicalFilterOperator, Skip and Top are copied into the query.
        /// For example, page 3 at 20 rows per page gives Skip 40 and Take 20. When the call fails,
        /// lista and Count keep their previous values and each message is shown as a toast;
        /// LoadData does not wait for those toasts.
        /// </summary>
        async Task LoadData(LoadDataArgs args)
        {
            var paginationFilter = new BasePagedQuery()
            {
                Ordenacao = args.OrderBy,
                Busca = args.FiltersString(grid.LogicalFilterOperator),
                Skip = args.Skip,
                Take = args.Top,
            };

            var response = await grupoUsuarioManager.ObterPaginadosAsync(paginationFilter);

            if (!response.Succeeded)
                response.Messages.ForEach(async m => await toast.ShowError(m));

            if (response.Succeeded)
            {
                lista = response.Data.Itens.ToList();
                Count = response.Data.Total;
            }
        }

        /// <summary>
        /// Replaces the whole selection with the double-clicked row, so EditarGrupoUsuario, which
        /// reads index 0, edits that row.
        /// </summary>
        async Task RowDoubleClick(GrupoUsuarioDto item)
        {
            selecionados = new List<GrupoUsuarioDto> { item };
            await EditarGrupoUsuario();
        }

        /// <summary>
        /// Toggles the row in or out of the selection by Id rather than by reference, so instances
        /// from a reloaded page still match. The first toggle creates the list and also selects the
        /// row in the grid. Removing the last item leaves an empty list, not null.
        /// </summary>
        void CheckGrupoUsuarioChange(GrupoUsuarioDto cliente)
        {
            if (selecionados == null)
            {
                selecionados = new List<GrupoUsuarioDto> { cliente };
                _ = grid.SelectRow(cliente, true);
            }
            else if (selecionados.Any(x => x.Id == cliente.Id))
            {
                selecionados.Remove(selecionados.FirstOrDefault(x => x.Id == cliente.Id));
            }
            else
            {
                selecionados.Add(cliente);
            }
        }

        /// <summary>
        /// Opens GrupoUsuarioPage with no parameters. The grid is reloaded only when the dialog
        /// closes with true; any other result leaves it as it is.
        /// </summary>
        async Task AdicionarGrupoUsuario()
        {
            var r = await radzenDialog.OpenAsync<GrupoUsuarioPage>("Novo grupo de usuário", null, UiConfigs.DialogOptions);

            if (r is bool && (bool)r)
            {
                await grid.RefreshDataAsync();
            }
        }

        /// <summary>
        /// Edits only the first selected group. Its Id is passed as the GrupoUsuarioId parameter
        /// and its Nome appears in the dialog title.
        /// </summary>
        async Task EditarGrupoUsuario()
        {
            if (selecionados != null && selecionados[0] != null)
            {
                var r = await radzenDialog.OpenAsync<GrupoUsuarioPage>($"Editar grupo de usuário: {selecionados[0].Nome}", new Dictionary<string, object>
                {
                    { "GrupoUsuarioId", selecionados[0].Id }

                }, UiConfigs.DialogOptions);

                if (r is bool && (bool)r)
                {
                    await grid.RefreshDataAsync();
                }
            }
        }

        /// <summary>
        /// The loading dialog opens before the confirmation and is closed in finally, whatever the
        /// outcome. Confirm returns a nullable bool, and a dismissed dialog (null) counts as no.
        /// Only the first selected group is deleted. On success the selection is cleared and the
        /// grid reloads. On failure the messages are shown and the selection is kept. Any thrown
        /// exception becomes an error toast.
        /// </summary>
        async Task ExcluirGrupoUsuario()
        {
            loadingDialog.Open(null);

            try
            {
                if (selecionados != null && selecionados[0] != null)
                {
                    var result = await radzenDialog.Confirm("Todos os clientes vinculados a este grupo serão desvinculados. Tem certeza que deseja prosseguir?", "Confirma exclusão?", new ConfirmOptions() { OkButtonText = "Sim", CancelButtonText = "Não" });

                    if ((result.HasValue) && result.Value)
                    {
                        var deleteResult = await grupoUsuarioManager.ExcluirAsync(selecionados[0].Id);

                        if (!deleteResult.Succeeded)
                            deleteResult.Messages.ForEach(async msg => await toast.ShowError(msg));
                        else
                        {
                            selecionados = null;
                            await grid.RefreshDataAsync();
                        }
                    }
                }
                else
                {
                    // Reached when the selection is null or its first entry is null.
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

        /// <summary>
        /// Every column's FilterValue and CustomFilterExpression are cleared before serializing, so
        /// filters are not restored on the next visit, while layout and page size are. The storage
        /// key is the string returned by this.ToString(), the same key LoadGridSettings reads.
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

                await js.InvokeVoidAsync("window.localStorage.setItem", this.ToString(), JsonSerializer.Serialize(DataGridSettings));
            }
        }

        /// <summary>
        /// Reads the key that SaveGridSettings writes. Nothing is restored when the value is empty
        /// or the literal text "null". A saved PageSize is copied into itensPagina so the grid's
        /// PageSize attribute matches the restored settings.
        /// </summary>
        private async Task LoadGridSettings()
        {
            Console.WriteLine($"LoadGridSettings assembly={this.ToString()}");

            var gridSettings = await js.InvokeAsync<string>("window.localStorage.getItem", this.ToString());

            if (!string.IsNullOrEmpty(gridSettings) && gridSettings != "null")
            {
                dataGridSettings = JsonSerializer.Deserialize<DataGridSettings>(gridSettings);

                if (dataGridSettings.PageSize.HasValue)
                {
                    itensPagina = dataGridSettings.PageSize.Value;
                }
            }
        }

        /// <summary>
        /// Handler for the grid's LoadSettings event. It hands over the stored settings when there
        /// are any; otherwise the grid keeps its defaults.
        /// </summary>
        private void LoadSettings(DataGridLoadSettingsEventArgs args)
        {
            if (DataGridSettings != null)
            {
                args.Settings = DataGridSettings;
            }
        }

        /// <summary>
        /// Shows or hides the options popup anchored to the settings button. The toggle task is
        /// discarded and not awaited.
        /// </summary>
        private void ToggleConfigs()
        {
            configsOpen = !configsOpen;
            _ = popupOptions.ToggleAsync(btnOptions.Element);
        }

        /// <summary>
        /// Sequence numbers are fixed constants, as the renderer's diffing requires. The
        /// LoadingDialog sits outside the AuthorizeView, so its reference is captured whatever the
        /// authorization result.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(context => contentBuilder =>
            {
                contentBuilder.OpenComponent<RadzenStack>(2);
                contentBuilder.AddAttribute(3, "Style", "height:100%");
                contentBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder => BuildGrid(stackBuilder, context)));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<LoadingDialog>(121);
            builder.AddComponentReferenceCapture(122, value => loadingDialog = (LoadingDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Setting LoadData makes the grid server-driven: it calls LoadData, and lista and Count
        /// flow back through Data and Count. Settings/SettingsChanged and Value/ValueChanged are
        /// two-way bindings. The captured grid reference is used by LoadData,
        /// CheckGrupoUsuarioChange and the options popup.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder, AuthenticationState context)
        {
            builder.OpenComponent<RadzenDataGrid<GrupoUsuarioDto>>(5);
            builder.AddAttribute(6, "Density", Density.Compact);
            builder.AddAttribute(7, "Style", "width: 100%; height:100%");
            builder.AddAttribute(8, "LoadSettings", new Action<DataGridLoadSettingsEventArgs>(LoadSettings));
            builder.AddAttribute(9, "Data", (IEnumerable<GrupoUsuarioDto>)lista);
            builder.AddAttribute(10, "PageSize", itensPagina);
            builder.AddAttribute(11, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<GrupoUsuarioDto>>(this, args => RowDoubleClick(args.Data)));
            builder.AddAttribute(12, "AllowPaging", true);
            builder.AddAttribute(13, "AllowSorting", true);
            builder.AddAttribute(14, "AllowFiltering", true);
            builder.AddAttribute(15, "AllowRowSelectOnRowClick", true);
            builder.AddAttribute(16, "SelectionMode", DataGridSelectionMode.Multiple);
            builder.AddAttribute(17, "AllowColumnResize", true);
            builder.AddAttribute(18, "FilterMode", FilterMode.Advanced);
            builder.AddAttribute(19, "AllowColumnPicking", true);
            builder.AddAttribute(20, "Count", Count);
            builder.AddAttribute(21, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
            builder.AddAttribute(22, "ColumnsShowingText", "Colunas");
            builder.AddAttribute(23, "EmptyText", "sem registros");
            builder.AddAttribute(24, "ColumnsPickerMaxSelectedLabels", 5);
            builder.AddAttribute(25, "AllColumnsText", "Todas");
            builder.AddAttribute(26, "Settings", DataGridSettings);
            builder.AddAttribute(27, "SettingsChanged", EventCallback.Factory.Create<DataGridSettings>(this, value => { DataGridSettings = value; }));
            builder.AddAttribute(28, "Value", selecionados);
            // With AllowRowSelectOnRowClick, a row click replaces selecionados with the list the
            // grid reports.
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<IList<GrupoUsuarioDto>>(this, value => { selecionados = value; }));
            builder.AddAttribute(30, "HeaderTemplate", (RenderFragment)(headerBuilder => BuildGridHeader(headerBuilder, context)));
            builder.AddAttribute(90, "Columns", (RenderFragment)BuildGridColumns);
            builder.AddComponentReferenceCapture(119, value => grid = (RadzenDataGrid<GrupoUsuarioDto>)value);
            builder.CloseComponent();
        }

        private void BuildGridHeader(RenderTreeBuilder builder, AuthenticationState context)
        {
            builder.OpenComponent<RadzenStack>(31);
            builder.AddAttribute(32, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(33, "Style", "max-height:30px;");
            builder.AddAttribute(34, "Gap", "1rem");
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                // Reads only the first Role claim and tests it with a substring match, so any role
                // value containing the text passes. A user with no Role claim gets false and the
                // button is not rendered. The same check guards the Editar and Excluir buttons.
                if (context.User.FindFirst(ClaimTypes.Role)?.Value.Contains("GruposUsuarios.Cadastrar") ?? false)
                {
                    stackBuilder.OpenComponent<RadzenButton>(36);
                    stackBuilder.AddAttribute(37, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AdicionarGrupoUsuario));
                    stackBuilder.AddAttribute(38, "Icon", "add");
                    stackBuilder.AddAttribute(39, "Text", "Novo");
                    stackBuilder.CloseComponent();
                }

                if (context.User.FindFirst(ClaimTypes.Role)?.Value.Contains("GruposUsuarios.Editar") ?? false)
                {
                    stackBuilder.OpenComponent<RadzenButton>(40);
                    stackBuilder.AddAttribute(41, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarGrupoUsuario));
                    // Disabled when the selection is null or empty, so edit and delete are reached
                    // with at least one item through these buttons.
                    stackBuilder.AddAttribute(42, "Disabled", selecionados == null || !(selecionados.Count > 0));
                    stackBuilder.AddAttribute(43, "Icon", "edit");
                    stackBuilder.AddAttribute(44, "Text", "Editar");
                    stackBuilder.CloseComponent();
                }

                if (context.User.FindFirst(ClaimTypes.Role)?.Value.Contains("GruposUsuarios.Excluir") ?? false)
                {
                    stackBuilder.OpenComponent<RadzenButton>(45);
                    stackBuilder.AddAttribute(46, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExcluirGrupoUsuario));
                    stackBuilder.AddAttribute(47, "Disabled", selecionados == null || selecionados.Count <= 0);
                    stackBuilder.AddAttribute(48, "Icon", "remove");
                    stackBuilder.AddAttribute(49, "Text", "Excluir");
                    stackBuilder.CloseComponent();
                }

                stackBuilder.OpenComponent<RadzenButton>(50);
                stackBuilder.AddAttribute(51, "Icon", "settings");
                stackBuilder.AddAttribute(52, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleConfigs));
                // The captured button is the anchor that ToggleConfigs passes to the popup.
                stackBuilder.AddComponentReferenceCapture(53, value => btnOptions = (RadzenButton)value);
                stackBuilder.CloseComponent();

                // The popup is lazy, so BuildOptionsPopup runs only once the popup is shown, after
                // the grid reference has been captured.
                stackBuilder.OpenComponent<RadzenPopup>(55);
                stackBuilder.AddAttribute(56, "Lazy", true);
                stackBuilder.AddAttribute(57, "Style", "display:none;position:absolute;height:300px;width:600px;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
                stackBuilder.AddAttribute(58, "ChildContent", (RenderFragment)BuildOptionsPopup);
                stackBuilder.AddComponentReferenceCapture(89, value => popupOptions = (RadzenPopup)value);
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The select bar binds straight to grid.LogicalFilterOperator. A change affects the filter
        /// string that LoadData builds on the next load. The page-size dropdown changes only
        /// itensPagina, which reaches the grid through its PageSize attribute on the next render.
        /// </summary>
        private void BuildOptionsPopup(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(59);
            builder.AddAttribute(60, "Class", "px-3 py-2");
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<RadzenText>(62);
                cardBuilder.AddAttribute(63, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(64, "Operação entre filtros")));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(66);
                cardBuilder.AddAttribute(67, "Value", grid.LogicalFilterOperator);
                cardBuilder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, value => { grid.LogicalFilterOperator = value; }));
                cardBuilder.AddAttribute(69, "ValueExpression", (Expression<Func<LogicalFilterOperator>>)(() => grid.LogicalFilterOperator));
                cardBuilder.AddAttribute(70, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    itemsBuilder.OpenComponent<RadzenSelectBarItem>(71);
                    itemsBuilder.AddAttribute(72, "Value", (object)LogicalFilterOperator.And);
                    itemsBuilder.AddAttribute(73, "Text", "E");
                    itemsBuilder.CloseComponent();

                    itemsBuilder.OpenComponent<RadzenSelectBarItem>(75);
                    itemsBuilder.AddAttribute(76, "Value", (object)LogicalFilterOperator.Or);
                    itemsBuilder.AddAttribute(77, "Text", "OU");
                    itemsBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<RadzenFormField>(79);
                cardBuilder.AddAttribute(80, "Text", "Registros por Página");
                cardBuilder.AddAttribute(81, "Class", "mt-2");
                cardBuilder.AddAttribute(82, "Variant", Variant.Outlined);
                cardBuilder.AddAttribute(83, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<RadzenDropDown<int>>(84);
                    fieldBuilder.AddAttribute(85, "Data", new int[] { 20, 40, 60, 80, 100 });
                    fieldBuilder.AddAttribute(86, "Value", itensPagina);
                    fieldBuilder.AddAttribute(87, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { itensPagina = value; }));
                    fieldBuilder.AddAttribute(88, "ValueExpression", (Expression<Func<int>>)(() => itensPagina));
                    fieldBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds three columns. The first holds checkboxes and cannot be picked, sorted or
        /// filtered.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<GrupoUsuarioDto>>(91);
            builder.AddAttribute(92, "Width", "60px");
            builder.AddAttribute(93, "Pickable", false);
            builder.AddAttribute(94, "Sortable", false);
            builder.AddAttribute(95, "Filterable", false);
            builder.AddAttribute(96, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<RadzenCheckBox<bool>>(97);
                headerBuilder.AddAttribute(98, "TriState", false);
                // The header checkbox is checked when any row on the current page is in the
                // selection. This test uses Contains, while the row checkboxes compare by Id.
                headerBuilder.AddAttribute(99, "Value", lista?.Any(i => selecionados != null && selecionados.Contains(i)) ?? false);
                // Checking the header selects a copy of every row on the current page. Unchecking
                // sets the selection back to null.
                headerBuilder.AddAttribute(100, "Change", EventCallback.Factory.Create<bool>(this, args => { selecionados = args ? lista.ToList() : null; }));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(101, "Template", (RenderFragment<GrupoUsuarioDto>)(data => cellBuilder =>
            {
                cellBuilder.OpenComponent<RadzenCheckBox<bool>>(102);
                cellBuilder.AddAttribute(103, "TriState", false);
                cellBuilder.AddAttribute(104, "Value", selecionados != null && selecionados.Any(x => x.Id == data.Id));
                cellBuilder.AddAttribute(105, "Change", EventCallback.Factory.Create<bool>(this, args =>
                {
                    // StateHasChanged is needed so the header checkbox and the Editar/Excluir
                    // Disabled states re-render after the selection changes.
                    CheckGrupoUsuarioChange(data);
                    StateHasChanged();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // ID column, filtered and sorted on the Id property.
            builder.OpenComponent<RadzenDataGridColumn<GrupoUsuarioDto>>(107);
            builder.AddAttribute(108, "Width", "80px");
            builder.AddAttribute(109, "Filterable", true);
            builder.AddAttribute(110, "Title", "ID");
            builder.AddAttribute(111, "Property", "Id");
            builder.AddAttribute(112, "FilterProperty", "Id");
            builder.CloseComponent();

            // Name column with a 300px minimum width, bound to Nome.
            builder.OpenComponent<RadzenDataGridColumn<GrupoUsuarioDto>>(114);
            builder.AddAttribute(115, "MinWidth", "300px");
            builder.AddAttribute(116, "Filterable", true);
            builder.AddAttribute(117, "Title", "Nome");
            builder.AddAttribute(118, "Property", "Nome");
            builder.CloseComponent();
        }
    }
}
