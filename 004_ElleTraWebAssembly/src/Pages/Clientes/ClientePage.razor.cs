/*
 * Drives a client editing form built entirely in code: it loads a client by ClienteId or starts a
 * blank one, lets the user edit personal and address data, and saves it through the client
 * manager. For a saved client it adds three grids, for installations, contracts and invoices, and
 * each grid is filled by its own LoadData handler through the managers. Each grid is reloaded
 * after the dialogs it opens have closed. OnInitializedAsync reads the authentication state first,
 * then loads client groups, the client and the UF list in that order, and the UF setter pulls in
 * the municipality list. The LoadingDialog and the three grids are reached through references
 * captured during rendering, so their methods work only once the tree holding them has rendered.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Localizacao;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.WebAssembly.Dialogs;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Security.Claims;
using ElleTra.WebAssembly.Extensions;
using ElleTra.Application.Features.Clientes.Queries.GetInstalacoesCliente;
using ElleTra.WebAssembly.Pages.Contratos;
using ElleTra.WebAssembly.Pages.Instalacoes;

namespace ElleTra.WebAssembly.Pages.Clientes
{
    /// <summary>
    /// Everything is rendered in BuildRenderTree instead of markup, so each builder call carries an
    /// explicit sequence number. These numbers must stay constant per call site for Blazor's
    /// diffing. The helper methods below take a starting number and use a fixed range after it.
    /// </summary>
    public class ClientePage : ComponentBase
    {
        /// <summary>
        /// Set once in OnInitializedAsync before any data loads. ImpedirAlterarVencimento reads its
        /// User for the due-date permission, and the form that uses it renders only after Cliente
        /// exists, which happens after this is assigned.
        /// </summary>
        private AuthenticationState authState = null!;
        /// <summary>
        /// Sets the initial UI state. The person type starts as individual ("cpf") and form fields
        /// use the Text variant. Contract dialogs use dOpt, which is resizable and draggable with a
        /// minimum size. The invoice state list is filled from every value of EstadoTitulo for the
        /// state filter dropdown.
        /// </summary>
        public ClientePage()
        {
            tipoPessoa = "cpf";
            radVariant = Variant.Text;
            DialogOptions = new DialogOptions { AutoFocusFirstElement = true, CloseDialogOnEsc = true, Resizable = true, ShowClose = true };
            dOpt = new DialogOptions
            {
                Resizable = true,
                Draggable = true,
                Style = "min-width: 50vw;min-height: 60vh;"
            };
            firstLoad = true;
            itensPaginaInterno = 20;
            estadosTitulo = Enum.GetValues(typeof(EstadoTitulo)).ToDynamicList<EstadoTitulo>();
            // Builds the per-row description passed to the contract selection dialog in
            // ConsultarBoletos. It shows three badges: installation number, kWh value in currency
            // format and discount percentage. Sequence numbers 0 to 5 are fixed so each badge
            // keeps its identity across renders.
            FragDescricao = c => builder =>
            {
                builder.OpenComponent(0, typeof(RadzenBadge));
                builder.AddAttribute(1, "Text", "N.I.: " + c.InstalacaoNumero);
                builder.CloseComponent();

                builder.OpenComponent(2, typeof(RadzenBadge));
                builder.AddAttribute(3, "Text", "KWh: " + c.ValorKwh.ToString("c2"));
                builder.CloseComponent();

                builder.OpenComponent(4, typeof(RadzenBadge));
                builder.AddAttribute(5, "Text", $"Desconto: {c.Desconto}%");
                builder.CloseComponent();
            };
        }
        [Inject] public AuthenticationStateProvider authProvider { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] public IClienteManager clienteManager { get; set; }
        [Inject] private IToastNotification toast { get; set; }
        [Inject] public IGrupoClienteManager grupoManager { get; set; }
        [Inject] public ILocalizacaoManager locManager { get; set; }
        [Inject] public IInstalacaoManager instalacaoManager { get; set; }
        [Inject] public ITituloManager tituloManager { get; set; }
        [Inject] public ContextMenuService contextMenuService { get; set; }
        /// <summary>
        /// True when the installation grid has at least one selected row, and it drives the Edit
        /// button's Disabled flag. A null selection, which is the state before any click, counts as
        /// nothing selected.
        /// </summary>
        bool instalacaoSelecionada
        {
            get
            {
                if (InstalacoesSelecionadas == null || InstalacoesSelecionadas.Count < 1) return false;
                return true;
            }
        }
        /// <summary>
        /// Same rule for the contract grid: null or an empty list means no contract is selected, so
        /// the contract Edit button stays disabled.
        /// </summary>
        bool contratoSelecionado
        {
            get
            {
                if (ContratosSelecionados == null || ContratosSelecionados.Count < 1) return false;
                return true;
            }
        }
        /// <summary>
        /// Objeto principal da página.
        /// </summary>
        public ClienteDto Cliente { get; set; }
        /// <summary>
        /// Id do cliente a ser pesquisado.
        /// </summary>
        [Parameter] public int ClienteId { get; set; }
        /// <summary>
        /// Holds "cpf" or "cnpj" and switches the document label, the input mask and the name label
        /// between individual and company forms. CarregarClienteNew sets it from the stored
        /// document's length, and the select bar sets it from the user's choice.
        /// </summary>
        string tipoPessoa;
        bool isLoading;
        /// <summary>
        /// Selections bound two-way to the grids' Value attribute. The double-click handlers
        /// overwrite them with a one-item list before editing.
        /// </summary>
        private IList<InstalacaoDto> InstalacoesSelecionadas;
        private IList<ContratoDto> ContratosSelecionados;
        private IList<TituloDto> TitulosSelecionados;
        Variant radVariant;
        DialogOptions DialogOptions;
        DialogOptions dOpt;
        int id;
        int selectedTabIndex;
        LoadingDialog loadingDialog;
        IEnumerable<UfDto> Ufs;
        IEnumerable<MunicipioDto> Municipios;
        /// <summary>
        /// Backing field for the UF dropdown. Writing this field directly, as OnCepBlur does, skips
        /// the property setter below and therefore its municipality load.
        /// </summary>
        int? ufSelecionado;
        /// <summary>
        /// Setting a UF starts CarregarMunicipios without awaiting it, so the municipality list
        /// fills in after the setter returns. Clearing the UF empties the list at once. The
        /// dropdown's ValueChanged and the load continuation in CarregarDados both go through this
        /// setter.
        /// </summary>
        public int? UfSelecionado
        {
            get => ufSelecionado;
            set
            {
                ufSelecionado = value;
                if (value != null)
                    _ = CarregarMunicipios(value.Value, true);
                else
                    Municipios = Enumerable.Empty<MunicipioDto>();

            }
        }
        List<GrupoClienteDto> grupoClientes;
        bool desabilitarTabAssociacao;
        string textoTabAssociacao;
        decimal valorPadrao;
        bool firstLoad = true;
        int countMunicipios;
        /// <summary>
        /// Totals reported by the last LoadData call of each grid, passed to the grids as their
        /// Count attribute so the pager knows the full size.
        /// </summary>
        int CountInstalacoes = 0;
        int CountContratos = 0;
        int CountTitulos = 0;
        int itensPaginaInterno = 20;
        IEnumerable<InstalacaoDto> listaInstalacoes;
        /// <summary>
        /// Distinct from TitulosSelecionados above. This field is filled only by the invoice
        /// context menu and read by Imprimir, AlterarVencimento and ImpedirAlterarVencimento, so
        /// those act on the last right-clicked invoice rather than on the grid selection.
        /// </summary>
        IList<TituloDto> titulosSelecionados;
        IEnumerable<ContratoDto> listaContratos;
        IEnumerable<TituloDto> listaTitulos;
        RadzenDataGrid<InstalacaoDto> gridInstalacoes;
        RadzenDataGrid<ContratoDto> gridContratos;
        RadzenDataGrid<TituloDto> gridTitulos;
        Func<ContratoDto, RenderFragment> FragDescricao;

        /// <summary>
        /// On the first render only, calls the page's MaskAll script function so the rendered
        /// inputs get their masks. Later renders do nothing here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await base.OnAfterRenderAsync(firstRender);

                if (firstRender)
                {
                    await js.InvokeVoidAsync("MaskAll");
                }
            }
        }
        /// <summary>
        /// Reads the authentication state before loading data, so authState is already set when the
        /// form, which waits for Cliente, first renders its permission-dependent parts.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            authState = await authProvider.GetAuthenticationStateAsync();
            await CarregarDados();
        }

        /// <summary>
        /// Runs the whole load inside Task.Run and routes UI calls back through InvokeAsync. The
        /// order is: open the loading dialog, load client groups, then either load the client
        /// (ClienteId above 0) or create an empty ClienteDto, then load the UFs. A final
        /// continuation closes the dialog and requests a rerender.
        /// </summary>
        private async Task CarregarDados()
        {
            await Task.Run(async () =>
            {
                await InvokeAsync(() => loadingDialog.Open());
                await CarregarGruposClientes();

                if (ClienteId > 0)
                    await CarregarClienteNew();
                else
                    Cliente = new ClienteDto();

                // After the UFs are loaded, an existing client with a municipality gets its UF
                // selected through the property, which starts the municipality load. The UF falls
                // back to 1 when UfId is null. A new client, or one without a municipality, keeps
                // no UF selected.
                await CarregarUfs().ContinueWith(async x =>
                {
                    if (Cliente.Id > 0)
                    {
                        if (Cliente.MunicipioId != null)
                        {
                            UfSelecionado = Cliente.UfId ?? 1;
                        }
                    }
                });
            }).ContinueWith(async x =>
            {
                // Closing the loading dialog and rerendering go through InvokeAsync, so both run
                // on the component's dispatcher rather than on the continuation's own context.
                await InvokeAsync(() => loadingDialog.Close());
                await InvokeAsync(() => StateHasChanged());
            });
        }

        /// <summary>
        /// Fetches the client by ClienteId and replaces Cliente with the returned DTO. It then
        /// picks the person type and script mask from the stored document length. Up to 11
        /// characters gives cpf, exactly 14 gives cnpj, and any other length (12, 13 or over 14)
        /// falls back to cpf.
        /// </summary>
        private async Task CarregarClienteNew()
        {
            try
            {
                var ret = await clienteManager.ObterAsync(ClienteId);
                if (!ret.Succeeded)
                {
                    // Each failure message becomes its own warning toast, and Cliente keeps its
                    // previous value.
                    ret.Messages.ForEach(async m => { await toast.ShowWarning(m); });
                    return;
                }
                Cliente = ret.Data;

                // An empty or null document leaves tipoPessoa untouched, so a client without one
                // keeps whichever type was last selected.
                if (!string.IsNullOrEmpty(Cliente.CpfCnpj))
                {
                    if (Cliente.CpfCnpj.Length <= 11)
                    {
                        tipoPessoa = "cpf";
                        await js.InvokeVoidAsync("MaskCpf");
                    }
                    else if (Cliente.CpfCnpj.Length == 14)
                    {
                        tipoPessoa = "cnpj";
                        await js.InvokeVoidAsync("MaskCnpj");
                    }
                    else
                    {
                        tipoPessoa = "cpf";
                        await js.InvokeVoidAsync("MaskCpf");
                    }
                }
                await InvokeAsync(() => StateHasChanged());
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// Loads every client group for the group dropdown. On a failed result or an exception,
        /// grupoClientes keeps its previous value, which is null on first load, and the dropdown
        /// gets no data.
        /// </summary>
        private async Task CarregarGruposClientes()
        {
            try
            {
                var ret = await grupoManager.ObterTodosAsync();
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => { await toast.ShowError(m); });
                    return;
                }
                grupoClientes = ret.Data;

            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// LoadData handler of the virtualized municipality dropdown. It turns the dropdown's text
        /// filter, ordering and paging window into a BasePagedQuery whose Busca is a dynamic LINQ
        /// condition, and adds the selected UF when there is one. Example: UF 7 and filter abc give
        /// UfId=7 &amp;&amp; Nome.Contains("abc"). A UF of 0 empties the list and count instead of
        /// querying.
        /// </summary>
        private async Task LoadDataMunicipios(LoadDataArgs args)
        {
            if (UfSelecionado == 0)
            {
                Municipios = new List<MunicipioDto>();
                countMunicipios = 0;
                return;
            }
            // Escapes backslashes first, then double quotes, so the typed text stays inside the
            // quoted literal of Nome.Contains. Example: a"b becomes a\"b. If quotes were escaped
            // first, the backslash added for the quote would be doubled again, giving a\\"b.
            var filtro = args.Filter?.Replace("\\", "\\\\").Replace("\"", "\\\"");
            var query = new BasePagedQuery
            {
                Ordenacao = args.OrderBy,
                Busca = !string.IsNullOrEmpty(filtro) ? $"Nome.Contains(\"{filtro}\")" : null,
                Skip = args.Skip,
                Take = args.Top
            };
            // With no text filter the condition is only the UF test; otherwise the UF test is
            // placed in front and joined with &&.
            if (ufSelecionado != null)
            {
                if (string.IsNullOrEmpty(query.Busca))
                {
                    query.Busca = $"UfId={ufSelecionado}";
                }
                else
                {
                    query.Busca = $"UfId={ufSelecionado} && {query.Busca}";
                }
            }
            var ret = await locManager.GetMunicipiosPorUfIdPaginados(query);
            if (!ret.Succeeded)
            {
                ret.Messages.ForEach(async m => { await toast.ShowError(m); });
                return;
            }
            // The returned page replaces Municipios, and Total becomes the dropdown's Count, which
            // virtualization uses as the full length of the list.
            Municipios = ret.Data.Itens.ToList();
            countMunicipios = ret.Data.Total;
        }


        /// <summary>
        /// Loads all UFs for the UF dropdown. If a UF is already selected when they arrive, its
        /// municipalities are loaded here as well. CarregarDados sets the client's UF in a
        /// continuation that runs after this method.
        /// </summary>
        private async Task CarregarUfs()
        {
            try
            {
                var ret = await locManager.GetUfs();
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => { await toast.ShowError(m); });
                    return;
                }
                Ufs = ret.Data;
                // The sorted copy replaces the raw list, so the dropdown shows UFs in Sigla order.
                Ufs = Ufs.OrderBy(x => x.Sigla).ToList();
                if (Ufs != null)
                    if (ufSelecionado > 0)
                        await CarregarMunicipios(ufSelecionado.Value);


                await InvokeAsync(() => StateHasChanged());
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Loads the full municipality list of one UF into Municipios while the loading dialog
        /// shows a message. The finally block closes the dialog on success, on a failed result and
        /// on an exception alike.
        /// </summary>
        private async Task CarregarMunicipios(int ufId, bool mudouUf = false)
        {
            try
            {
                loadingDialog.Open("Carregando municípios....");
                var ret = await locManager.GetMunicipiosPorUfId(ufId);
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => { await toast.ShowError(m); });
                    return;
                }
                Municipios = ret.Data;
                // When the selected UF differs from the client's stored UfId, the municipality is
                // reset to the first entry of the new list, or to null if the list is empty.
                // Example: for a client stored in UF 5, picking UF 7 selects the first
                // municipality of UF 7, while picking 5 again keeps the stored MunicipioId.
                if (ufSelecionado != Cliente.UfId)
                    Cliente.MunicipioId = Municipios?.FirstOrDefault()?.Id;

                await InvokeAsync(() => StateHasChanged());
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
        /// Applies the script mask that matches the chosen type: "cpf" gets the CPF mask, and any
        /// other value gets the CNPJ mask.
        /// </summary>
        private async Task TipoPessoaChanged(string tipo)
        {
            if (tipo == "cpf")
                await js.InvokeVoidAsync("MaskCpf");
            else
                await js.InvokeVoidAsync("MaskCnpj");
        }

        /// <summary>
        /// Opens the installation page as a dialog for the current client. However the dialog
        /// closes, the installation grid is reloaded afterwards so a new record shows up.
        /// </summary>
        private async Task NovaInstalacao()
        {
            await radzenDialog.OpenAsync<InstalacaoPage>
                  ($"Nova instalação > {Cliente.Nome}", new Dictionary<string, object>() { { nameof(InstalacaoPage.ClienteId), Cliente.Id } }, UiConfigs.DialogOptions);
            await gridInstalacoes.RefreshDataAsync();
        }

        /// <summary>
        /// Edits only when exactly one installation is selected; zero or several do nothing. The
        /// page receives the selected Id under the parameter name InstalacaoId, and the grid
        /// reloads after the dialog closes.
        /// </summary>
        private async Task EditarInstalacao()
        {
            if (InstalacoesSelecionadas == null)
                return;
            if (InstalacoesSelecionadas.Count != 1)
                return;

            await radzenDialog.OpenAsync<InstalacaoPage>
                ($"Editar instalação > ID:{InstalacoesSelecionadas[0].NumeroInstalacao} Cliente: {Cliente.Nome}", new Dictionary<string, object>()
                  {
                     {"InstalacaoId", InstalacoesSelecionadas[0].Id}
                  }, UiConfigs.DialogOptions);
            await gridInstalacoes.RefreshDataAsync();
        }

        /// <summary>
        /// Opens the contract page for the current client with the larger dOpt dialog options, then
        /// reloads the contract grid once the dialog closes.
        /// </summary>
        private async Task NovoContrato()
        {
            await radzenDialog.OpenAsync<ContratoPage>
                   ($"Novo contrato > {Cliente.Nome}", new Dictionary<string, object>() { { nameof(ContratoPage.ClienteId), Cliente.Id } }, dOpt);
            await gridContratos.RefreshDataAsync();
        }

        /// <summary>
        /// Needs exactly one selected contract. The contract page receives both the contract Id and
        /// the client Id, and the grid reloads after the dialog closes.
        /// </summary>
        private async Task EditarContrato()
        {
            if (ContratosSelecionados == null)
                return;
            if (ContratosSelecionados.Count != 1)
                return;
            await radzenDialog.OpenAsync<ContratoPage>
                  ($"Editar contrato > Contrato:{ContratosSelecionados[0].InstalacaoNumero} Cliente: {Cliente.Nome}", new Dictionary<string, object>() { { nameof(ContratoPage.ContratoId), ContratosSelecionados[0].Id }, { nameof(ContratoPage.ClienteId), Cliente.Id } }, dOpt);
            await gridContratos.RefreshDataAsync();
        }

        /// <summary>
        /// Normalizes the form data, validates it and saves through clienteManager.SaveAsync.
        /// Validation collects every problem into erros and shows them all as warnings before
        /// returning, so the user sees every error at once. On success, with fecharDialog set, the
        /// dialog closes with a true result. Otherwise the client is reloaded from the server and
        /// the page rerenders.
        /// </summary>
        private async Task Salvar(bool fecharDialog = true)
        {
            try
            {
                List<string> erros = new();
                // Removes the dash from the CEP. A CEP that is not 8 characters long only produces
                // a warning, and the save still goes ahead with it. A blank CEP clears CepId so
                // the record does not keep the link from an earlier lookup.
                if (!string.IsNullOrEmpty(Cliente.EndCep))
                {
                    Cliente.EndCep = Cliente.EndCep.Replace("-", "");
                    if (Cliente.EndCep.Length != 8)
                    {
                        await toast.ShowWarning("O CEP infomado é inválido. O CEP deve ter 8 dígitos. Caso não saiba o CEP, deixe em branco.");
                    }
                }
                else
                    Cliente.CepId = null;

                // A municipality Id of 0 is stored as null.
                if (Cliente.MunicipioId == 0) Cliente.MunicipioId = null;

                // The phones and the document pass through Utilidades.SoNumeros before validation,
                // so the length checks below measure the value it returns, not the masked text.
                if (!string.IsNullOrEmpty(Cliente.TelefoneCelular))
                    Cliente.TelefoneCelular = Utilidades.SoNumeros(Cliente.TelefoneCelular);

                if (!string.IsNullOrEmpty(Cliente.TelefoneFixo))
                    Cliente.TelefoneFixo = Utilidades.SoNumeros(Cliente.TelefoneFixo);

                if (!string.IsNullOrEmpty(Cliente.CpfCnpj))
                    Cliente.CpfCnpj = Utilidades.SoNumeros(Cliente.CpfCnpj);

                // New and existing clients get the same checks with one difference. For a new
                // client an empty CPF/CNPJ is an error, while an existing client may be saved
                // without one.
                if (Cliente.Id == 0)
                {
                    if (string.IsNullOrEmpty(Cliente.Nome))
                    {
                        erros.Add("O nome do devoto deve ser preenchido.");
                    }
                    if (!string.IsNullOrEmpty(Cliente.CpfCnpj))
                    {
                        // The length selects the rule: 11 characters are checked as CPF, 14 as
                        // CNPJ, and any other non-empty length is rejected outright. Example: a
                        // 13-character value fails without either validator running.
                        if (Cliente.CpfCnpj.Length == 11)
                        {
                            if (Utilidades.ValidaCPF(Cliente.CpfCnpj) == false)
                                erros.Add("O CPF do devoto é inválido.");
                        }
                        else if (Cliente.CpfCnpj.Length == 14)
                        {
                            if (Utilidades.ValidaCNPJ(Cliente.CpfCnpj) == false)
                                erros.Add("O CNPJ do devoto é inválido.");
                        }
                        else
                        {
                            erros.Add("O CPF/CNPJ do devoto é inválido. Caso não queira informar agora deixe em branco.");
                        }
                    }
                    else
                    {
                        erros.Add("O CPF do devoto deve ser informado.");
                    }
                    // Email is validated only when it is filled in; an empty email passes.
                    if (!string.IsNullOrEmpty(Cliente.Email))
                        if (Utilidades.ValidaEmail(Cliente.Email) == false)
                            erros.Add("O Email do devoto é inválido.");
                    if (erros.Count > 0)
                    {
                        erros.ForEach(e => toast.ShowWarning(e));
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Cliente.Nome))
                    {
                        erros.Add("O nome do devoto deve ser preenchido.");
                    }
                    // Same length rule as for a new client, but this branch has no else, so an
                    // empty document adds no error.
                    if (!string.IsNullOrEmpty(Cliente.CpfCnpj))
                    {
                        if (Cliente.CpfCnpj.Length == 11)
                        {
                            if (Utilidades.ValidaCPF(Cliente.CpfCnpj) == false)
                                erros.Add("O CPF do devoto é inválido.");
                        }
                        else if (Cliente.CpfCnpj.Length == 14)
                        {
                            if (Utilidades.ValidaCNPJ(Cliente.CpfCnpj) == false)
                                erros.Add("O CNPJ do devoto é inválido.");
                        }
                        else
                        {
                            erros.Add("O CPF/CNPJ do devoto é inválido. Caso não queira informar agora deixe em branco.");
                        }
                    }
                    if (!string.IsNullOrEmpty(Cliente.Email))
                        if (Utilidades.ValidaEmail(Cliente.Email) == false)
                            erros.Add("O Email do devoto é inválido.");
                    if (erros.Count > 0)
                    {
                        erros.ForEach(async e => await toast.ShowWarning(e));
                        return;
                    }
                }




                var ret = await clienteManager.SaveAsync(Cliente);
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async e => await toast.ShowWarning(e));
                    return;
                }
                await toast.ShowSuccess("Cliente salvo com sucesso!");
                // ret.Data is taken as the client's id. For a new client this moves the page into
                // edit mode, so the reload below and the tabs that need ClienteId above 0 both
                // work.
                ClienteId = ret.Data;
                if (fecharDialog)
                {
                    radzenDialog.Close(true);
                }
                else
                {
                    await CarregarClienteNew();
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }

        }



        bool cepChanged;
        /// <summary>
        /// Runs when the CEP input loses focus and looks up the CEP digits through
        /// locManager.BuscarCep. When a record comes back, its CEP id and municipality are copied
        /// into the client, and street and district are overwritten only with non-empty values. Its
        /// UF is then selected and that UF's municipalities are loaded. A failed lookup shows its
        /// messages and changes nothing.
        /// </summary>
        private async Task OnCepBlur()
        {
            if (!string.IsNullOrEmpty(Cliente.EndCep))
            {
                try
                {
                    var ret = await locManager.BuscarCep(Utilidades.SoNumeros(Cliente.EndCep));
                    if (!ret.Succeeded)
                    {
                        ret.Messages.ForEach(async m => { await toast.ShowWarning(m); });
                        return;
                    }
                    var cep = ret.Data;
                    if (cep != null)
                    {
                        Cliente.CepId = cep.Id;
                        Cliente.MunicipioId = cep.MunicipioId;
                        if (!string.IsNullOrEmpty(cep.Logradouro))
                        {
                            Cliente.EndLogradouro = cep.Logradouro;
                        }
                        if (!string.IsNullOrEmpty(cep.Bairro))
                        {
                            Cliente.EndBairro = cep.Bairro;
                        }
                        // Writes the field rather than the property, so the setter's own
                        // CarregarMunicipios does not run. The call below does the single load and
                        // is followed by the municipality correction.
                        ufSelecionado = cep.UfId;
                        // CarregarMunicipios may reset MunicipioId to the first municipality when
                        // this UF differs from the client's stored UfId. The continuation puts the
                        // CEP's municipality back when it is in the loaded list.
                        await CarregarMunicipios(UfSelecionado.Value).ContinueWith(x =>
                        {
                            var ms = Municipios.FirstOrDefault(mun => mun.Id == cep.MunicipioId);
                            if (ms != null)
                            {
                                Cliente.MunicipioId = ms.Id;
                            }
                        });
                        await InvokeAsync(() => StateHasChanged());
                        await toast.ShowInfo("O CEP foi encontrado e o endereço preenchido automaticamente.");
                    }
                }
                catch (Exception e)
                {
                    toast.ShowError(e.Message);
                }
            }
        }

        /// <summary>
        /// Closes the surrounding dialog with false, while a completed save closes it with true, so
        /// the opener can tell a cancel from a save.
        /// </summary>
        private async Task Sair()
        {
            radzenDialog.Close(false);
        }

        /// <summary>
        /// Double-clicking a row replaces the selection with only that row, so the exactly-one
        /// check in EditarInstalacao passes.
        /// </summary>
        private async Task InstalacaoDoubleClick(InstalacaoDto item)
        {
            InstalacoesSelecionadas = new List<InstalacaoDto>() { item };
            await EditarInstalacao();
        }
        /// <summary>
        /// Same as the installation double-click: the clicked contract becomes the only selection
        /// before EditarContrato runs.
        /// </summary>
        private async Task ContratoDoubleClick(ContratoDto item)
        {
            ContratosSelecionados = new List<ContratoDto>() { item };
            await EditarContrato();
        }

        /// <summary>
        /// Fetches every installation of the client in one call, which matches the grid having
        /// paging, sorting and filtering switched off. The count is the size of the returned list.
        /// </summary>
        private async Task LoadDataInstalacoes(LoadDataArgs args)
        {
            var query = new InstalacoesClienteQuery(ClienteId);
            var ret = await clienteManager.GetInstalacoesPorClienteId(ClienteId);
            if (!ret.Succeeded)
            {
                ret.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }
            listaInstalacoes = ret.Data;
            CountInstalacoes = ret.Data.Count;
            StateHasChanged();
        }
        /// <summary>
        /// Requests one page of the client's contracts, filtering on ClienteId with a dynamic LINQ
        /// condition and passing the grid's ordering, skip and take. ConsultarBoletos and
        /// AlterarInstalacaoFatura call it with an empty LoadDataArgs, which leaves ordering, skip
        /// and take null, to fill listaContratos before the grid has loaded. On failure the
        /// previous list stays.
        /// </summary>
        private async Task LoadDataContratos(LoadDataArgs args)
        {
            var query = new BasePagedQuery
            {
                Busca = $"ClienteId == {ClienteId}",
                Ordenacao = args.OrderBy,
                Skip = args.Skip,
                Take = args.Top
            };
            var ret = await clienteManager.GetClienteContratosPaginadosAsync(query);
            if (!ret.Succeeded)
            {
                ret.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }
            listaContratos = ret.Data.Itens;
            CountContratos = ret.Data.Total;
            StateHasChanged();
        }
        /// <summary>
        /// Uses the same query shape as the contracts but sends it to the invoice manager. Count
        /// takes the server's Total, so the pager can offer pages beyond the one currently held.
        /// </summary>
        private async Task LoadDataTitulos(LoadDataArgs args)
        {
            var query = new BasePagedQuery
            {
                Busca = $"ClienteId == {ClienteId}",
                Ordenacao = args.OrderBy,
                Skip = args.Skip,
                Take = args.Top
            };
            var ret = await tituloManager.ObterPaginadosAsync(query);
            if (!ret.Succeeded)
            {
                ret.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }
            listaTitulos = ret.Data.Itens;
            CountTitulos = ret.Data.Total;
            StateHasChanged();
        }

        /// <summary>
        /// Value of the Vencido column's tri-state filter: null means no filter, true means overdue
        /// only, false means everything else.
        /// </summary>
        bool? filtroVencido;
        /// <summary>
        /// States picked in the Estado column's multi-select filter; null or empty means no filter.
        /// </summary>
        IEnumerable<EstadoTitulo> estadosSelecionados;
        IEnumerable<EstadoTitulo> estadosTitulo;

        /// <summary>
        /// Maps each invoice state to a badge colour. Cancelado and any unlisted state get Danger.
        /// </summary>
        BadgeStyle GetBadgeStyle(EstadoTitulo estado)
        {
            return estado switch
            {
                EstadoTitulo.Criado => BadgeStyle.Primary,
                EstadoTitulo.EmAberto => BadgeStyle.Light,
                EstadoTitulo.Liquidado => BadgeStyle.Success,
                EstadoTitulo.Cancelado => BadgeStyle.Danger,
                _ => BadgeStyle.Danger
            };
        }
        /// <summary>
        /// Deletes the first selected installation after the user confirms; the grid allows only a
        /// single selection. The loading dialog opens before the confirmation, and the finally
        /// block closes it on every path, including an empty selection or a declined confirmation.
        /// </summary>
        private async Task ExcluirInstalacao()
        {
            loadingDialog.Open("Excluindo instalação...");
            try
            {
                if (InstalacoesSelecionadas == null || InstalacoesSelecionadas.Count < 1)
                    return;
                var result = await radzenDialog.Confirm("Deseja realmente excluir a instalação selecionada(s)?", "Excluir instalação", null);
                // Confirm yields a nullable bool, and only an explicit true proceeds. Closing the
                // confirmation any other way leaves the installation in place.
                if (result.HasValue && result.Value)
                {
                    var ret = await instalacaoManager.ExcluirAsync(InstalacoesSelecionadas[0].Id);
                    if (!ret.Succeeded)
                    {
                        await toast.ShowWarning(ret.Messages);
                        return;
                    }
                    await gridInstalacoes.RefreshDataAsync();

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
        /// Called when the tri-state checkbox changes. Clearing the filter returns right after
        /// removing the expression, so only the true and false cases reach the refresh at the end.
        /// </summary>
        private async Task FiltroVencidoChanged(RadzenDataGridColumn<TituloDto> column)
        {
            if (filtroVencido == null)
            {
                await column.SetCustomFilterExpressionAsync("");
                return;
            }
            else
            {
                // A true filter keeps invoices in the EmAberto state whose due date is before
                // today. A false filter keeps every other invoice, because it negates the same
                // condition. The date call sits inside the expression text, so it is evaluated
                // wherever the expression is parsed.
                var valor = filtroVencido.Value ? $"Estado == {(int)EstadoTitulo.EmAberto} && DataVencimento < DateOnly.FromDateTime(DateTime.Now)" : $"!(Estado == {(int)EstadoTitulo.EmAberto} && DataVencimento < DateOnly.FromDateTime(DateTime.Now))";
                await column.SetCustomFilterExpressionAsync(valor);
            }

            await gridTitulos.RefreshDataAsync();
        }
        /// <summary>
        /// Turns the selected states into an in-list over their integer values. Example: two states
        /// whose values are 1 and 3 give Estado in (1, 3). An empty selection removes the
        /// expression and returns before the refresh.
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
                string cod = $"Estado in ({string.Join(", ", estadosSelecionados.Select(x => (int)x).ToArray())})";
                await column.SetCustomFilterExpressionAsync(cod);
            }


            await gridTitulos.RefreshDataAsync();
        }
        /// <summary>
        /// Builds the invoice context menu for the clicked row, storing that row as
        /// titulosSelecionados first so the actions and ImpedirAlterarVencimento see it. Print and
        /// settle appear only for EmAberto invoices, due-date change only when
        /// ImpedirAlterarVencimento allows it, and assign-to-contract only for imported invoices.
        /// </summary>
        private async Task OnCellContextMenu(DataGridCellMouseEventArgs<TituloDto> args)
        {
            titulosSelecionados = new List<TituloDto>() { args.Data };
            var items = new List<ContextMenuItem>();
            if (args.Data.Estado == EstadoTitulo.EmAberto)
            {
                items.Add(new ContextMenuItem { Text = "Imprimir", Value = 1, Disabled = args.Data.Estado != EstadoTitulo.EmAberto });
                items.Add(new ContextMenuItem { Text = "Baixar", Value = 2, Disabled = args.Data.Estado != EstadoTitulo.EmAberto });
            }
            if (!ImpedirAlterarVencimento)
                items.Add(new ContextMenuItem { Text = "Alterar Vencimento", Value = 5, Disabled = ImpedirAlterarVencimento });
            if (args.Data.Importado)
                items.Add(new ContextMenuItem { Text = "Atribuir a um Contrato", Value = 4, Disabled = !args.Data.Importado });
            // Bank query is offered for every state except Criado and Cancelado.
            if (args.Data.Estado != EstadoTitulo.Criado && args.Data.Estado != EstadoTitulo.Cancelado)
                items.Add(new ContextMenuItem { Text = "Consultar Sicoob", Value = 3 });

            // The callback reads e.Value as an int: 1 prints, 2 settles, 3 runs the bank query, 4
            // assigns to a contract and 5 changes the due date. args.Data is captured by the
            // lambda, so each action works on the row that was clicked.
            contextMenuService.Open(args, items, async (e) =>
            {
                if (e.Value is int v)
                {
                    if (v == 1)
                        await Imprimir();
                    else if (v == 2)
                        await BaixarTitulo(args.Data);
                    else if (v == 3)
                        await ConsultarTituloSicoob(args.Data);
                    else if (v == 4)
                        await AlterarInstalacaoFatura(args.Data);
                    else if (v == 5)
                        await AlterarVencimento();
                }
            });
        }

        /// <summary>
        /// Sends a settlement request for one invoice while the loading dialog is shown, and a
        /// failed result shows its messages as a warning. The invoice grid is not reloaded in this
        /// method.
        /// </summary>
        private async Task BaixarTitulo(TituloDto titulo)
        {
            loadingDialog.Open();
            try
            {
                var ret = await tituloManager.BaixarTituloAsync(titulo.Id);
                if (!ret.Succeeded)
                {
                    await toast.ShowWarning(ret.Messages);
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
        /// Opens the bank query dialog for the invoice's NossoNumero. Because OpenAsync is awaited
        /// inside the try, the loading dialog stays open until the query dialog closes.
        /// </summary>
        private async Task ConsultarTituloSicoob(TituloDto titulo)
        {
            loadingDialog.Open();
            try
            {
                await radzenDialog.OpenAsync<ConsultarTituloSicoobDialog>("Consultar Título Sicoob", new Dictionary<string, object>()
                {
                    {nameof(ConsultarTituloSicoobDialog.NossoNumero), titulo.NossoNumero }
                }, new DialogOptions() { Resizable = true });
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
        /// Asks the server for print data for the stored invoices, then passes each returned item
        /// to the ImprimirBoleto01 script function one at a time, with a 100 ms pause after each.
        /// The counter starts at 1, so three items show 1/3, 2/3 and 3/3. An empty stored list does
        /// nothing.
        /// </summary>
        private async Task Imprimir()
        {

            if (titulosSelecionados.Count > 0)
            {
                try
                {
                    loadingDialog.Open("Obtendo dados das faturas...");
                    var retImpressao = await tituloManager.ImprimirTitulosAsync(titulosSelecionados.Select(x => x.Id).ToArray());
                    if (!retImpressao.Succeeded)
                    {
                        await toast.ShowWarning(retImpressao.Messages);
                        return;
                    }

                    var impressas = 1;
                    foreach (var dto in retImpressao.Data)
                    {
                        // The progress text is updated through InvokeAsync so the dialog rerenders
                        // while the loop is still running.
                        await InvokeAsync(() => loadingDialog.UpdateText($"Imprimindo faturas {impressas}/{retImpressao.Data.Count}"));
                        await js.InvokeVoidAsync("ImprimirBoleto01", dto);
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
        }

        /// <summary>
        /// Queries the payer's bank slips by CPF/CNPJ for one contract the user picks. The
        /// selection dialog receives a function that loads contracts on demand when listaContratos
        /// is still null, plus FragDescricao for each row's badges. A dialog closed without a
        /// choice yields null and shows a warning.
        /// </summary>
        private async Task ConsultarBoletos(bool importar = false)
        {
            try
            {
                // Only null is rejected here; an empty string goes on to the contract choice and
                // the query.
                if (Cliente.CpfCnpj == null)
                {
                    await toast.ShowWarning("O CPF/CNPJ do cliente não foi informado.");
                    return;
                }
                var contrato = await radzenDialog.OpenAsync<SelecaoDialog<ContratoDto>>("Selecione em Contrato:", new Dictionary<string, object>()
                {
                    {  nameof(SelecaoDialog<ContratoDto>.FuncItems) , new Func<Task<List<ContratoDto>>>(async () => {
                        if (listaContratos == null)
                        {
                            await LoadDataContratos(new LoadDataArgs { });
                        }
                        return listaContratos.ToList();
                    })},
                    {  nameof(SelecaoDialog<ContratoDto>.FragDescricao) , FragDescricao}
                }) as ContratoDto;
                if (contrato != null)
                {
                    // The request carries the client's document, the import flag and the Id of the
                    // chosen contract.
                    var ret = await tituloManager.ConsultarBoletosPagadorAsync(new()
                    {
                        CpfCnpj = Cliente.CpfCnpj,
                        Importar = importar,
                        ContratoId = contrato.Id
                    });
                    if (!ret.Succeeded)
                    {
                        ret.Messages.ForEach(async m => await toast.ShowError(m));
                        return;
                    }
                    // A null or empty result produces a single warning; otherwise the import and
                    // listing branches below apply.
                    if (ret.Data == null || ret.Data.Count < 1)
                    {
                        await toast.ShowWarning("Nenhum boleto encontrado.");
                    }
                    else
                    {
                        // When importing, the grid reloads from the server so the imported
                        // invoices appear through LoadDataTitulos.
                        if (importar)
                        {
                            await gridTitulos.RefreshDataAsync();
                            await toast.ShowSuccess("Boletos importados com sucesso.");
                            return;
                        }
                        // Without importing, the found slips replace the grid's data directly,
                        // without going through LoadDataTitulos.
                        listaTitulos = ret.Data;
                    }
                }
                else
                    await toast.ShowWarning($"Nenhum contrato selecionado.");
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// Assigns an invoice to one of the client's contracts. It loads the contracts first if
        /// none are held, and stops with a warning if there are still none, so the dialog is only
        /// opened with at least one contract.
        /// </summary>
        private async Task AlterarInstalacaoFatura(TituloDto titulo)
        {
            try
            {
                if (listaContratos == null || listaContratos.Count() < 1)
                {
                    await LoadDataContratos(new LoadDataArgs { });
                }
                if (listaContratos == null || !listaContratos.Any())
                {
                    await toast.ShowWarning("Não é possível atribuir fatura. Nenhum contrato encontrado para este cliente.");
                    return;
                }

                var result = await radzenDialog.OpenAsync<AtribuirContratoDialog>("Atribuir instalação ao contrato", new Dictionary<string, object>()
                {
                    {nameof(AtribuirContratoDialog.Contratos), listaContratos.ToList() },
                    {nameof(AtribuirContratoDialog.TituloId), titulo.Id }
                }, new DialogOptions() { Resizable = true });
                // Only an explicit true result from the dialog reloads the invoice grid; closing
                // it any other way leaves the grid as it is.
                if (result is bool)
                    if ((bool)result)
                        await gridTitulos.RefreshDataAsync();
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the due-date dialog for the first stored invoice. Both callers gate it on
        /// ImpedirAlterarVencimento, which requires exactly one stored invoice. A bool result of
        /// either value reloads the grid.
        /// </summary>
        private async Task AlterarVencimento()
        {
            try
            {
                var result = await radzenDialog.OpenAsync<AlterarVencimentoFaturaDialog>("Alterar Vencimento", new Dictionary<string, object>()
                {
                    {nameof(AlterarVencimentoFaturaDialog.Titulo), titulosSelecionados[0] }
                });
                if (result is bool)
                    await gridTitulos.RefreshDataAsync();
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Changing the due date needs exactly one invoice in the EmAberto state that is not
        /// overdue, and a user with the CarteirasCobranca.AlterarVencimento permission. Any other
        /// case returns true, which blocks the change.
        /// </summary>
        bool ImpedirAlterarVencimento
        {
            get
            {
                if (titulosSelecionados == null || titulosSelecionados.Count != 1)
                    return true;
                if (titulosSelecionados.FirstOrDefault().Estado != EstadoTitulo.EmAberto)
                    return true;
                if (titulosSelecionados.FirstOrDefault().Vencido)
                    return true;
                return !authState.User.TemPermissao("CarteirasCobranca.AlterarVencimento");
            }
        }

        /// <summary>
        /// Renders a full-height stack. Until Cliente exists it shows a loading placeholder; after
        /// that an AuthorizeView wraps the form so RenderFormulario receives the current
        /// AuthenticationState. A second LoadingDialog is always rendered and captured into
        /// loadingDialog, and the rest of the code opens and closes that instance through the
        /// reference.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "Style", "height: 100%;");
            builder.AddAttribute(2, "JustifyContent", JustifyContent.SpaceBetween);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(conteudo =>
            {
                if (Cliente != null)
                {
                    conteudo.OpenComponent<AuthorizeView>(4);
                    conteudo.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)RenderFormulario);
                    conteudo.CloseComponent();
                }
                else
                {
                    conteudo.OpenComponent<LoadingDialog>(6);
                    conteudo.AddAttribute(7, "Texto", "Carregando dados...");
                    conteudo.AddAttribute(8, "IsLoading", true);
                    conteudo.CloseComponent();
                }
                conteudo.OpenComponent<LoadingDialog>(9);
                conteudo.AddComponentReferenceCapture(10, r => loadingDialog = (LoadingDialog)r);
                conteudo.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads only the first Role claim and tests whether its value contains the given text as a
        /// substring. Example: a role value of Clientes.Editar;Titulos.Importar passes for
        /// Titulos.Importar. With no Role claim it returns false. The save and import buttons use
        /// this check, while the due-date rule uses TemPermissao.
        /// </summary>
        private static bool TemPapel(AuthenticationState estado, string papel)
            => estado.User.FindFirst(ClaimTypes.Role)?.Value.Contains(papel) ?? false;

        /// <summary>
        /// Writes the three attributes of Blazor two-way binding, Value, ValueChanged and
        /// ValueExpression, at seq, seq+1 and seq+2, so callers must leave those three numbers
        /// free. Example: a binding at 5 in the person-type select bar means its next attribute
        /// uses 8.
        /// </summary>
        private void Vincular<T>(RenderTreeBuilder builder, int seq, T valor, Action<T> alterar, Expression<Func<T>> expressao)
        {
            builder.AddAttribute(seq, "Value", valor);
            builder.AddAttribute(seq + 1, "ValueChanged", EventCallback.Factory.Create<T>(this, alterar));
            builder.AddAttribute(seq + 2, "ValueExpression", expressao);
        }

        /// <summary>
        /// Wraps content in a RadzenFormField and uses five sequence numbers, seq to seq+4, so
        /// callers space their calls five apart, as in 6, 11, 16 and 21. When classe is null, seq+3
        /// is skipped.
        /// </summary>
        private void Campo(RenderTreeBuilder builder, int seq, string texto, string classe, RenderFragment conteudo)
        {
            builder.OpenComponent<RadzenFormField>(seq);
            builder.AddAttribute(seq + 1, "Variant", radVariant);
            builder.AddAttribute(seq + 2, "Text", texto);
            if (classe != null)
                builder.AddAttribute(seq + 3, "class", classe);
            builder.AddAttribute(seq + 4, "ChildContent", conteudo);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment containing a bound text box. Numbering restarts at 0 because the
        /// fragment's calls are numbered separately from the caller's.
        /// </summary>
        private RenderFragment CaixaTexto(string valor, Action<string> alterar, Expression<Func<string>> expressao) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            Vincular(builder, 1, valor, alterar, expressao);
            builder.CloseComponent();
        };

        /// <summary>
        /// Bound masked input in which each * in the mask takes one character matching
        /// CharacterPattern, here a single digit.
        /// </summary>
        private RenderFragment Mascara(string mascara, string valor, Action<string> alterar, Expression<Func<string>> expressao) => builder =>
        {
            builder.OpenComponent<RadzenMask>(0);
            builder.AddAttribute(1, "Mask", mascara);
            builder.AddAttribute(2, "CharacterPattern", "[0-9]");
            Vincular(builder, 3, valor, alterar, expressao);
            builder.CloseComponent();
        };

        /// <summary>
        /// Lays out the form with the button row above the tabs. Submitting the form, for example
        /// by pressing Enter in a field, saves and closes through Salvar(true).
        /// </summary>
        private RenderFragment RenderFormulario(AuthenticationState estado) => builder =>
        {
            builder.OpenElement(0, "form");
            builder.AddAttribute(1, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, () => Salvar(true)));
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-12 mb-3");
            builder.OpenComponent<RadzenStack>(6);
            builder.AddAttribute(7, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(8, "Gap", "1rem");
            builder.AddAttribute(9, "ChildContent", RenderBotoes(estado));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-12");
            builder.OpenComponent<RadzenTabs>(12);
            builder.AddAttribute(13, "Style", "");
            builder.AddAttribute(14, "TabPosition", TabPosition.Top);
            builder.AddAttribute(15, "Tabs", RenderAbas(estado));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// The two save buttons appear only when the role passes TemPapel for registering or
        /// editing clients, while Cancelar always appears. Salvar keeps the dialog open and reloads
        /// the client; Salvar e Sair closes the dialog.
        /// </summary>
        private RenderFragment RenderBotoes(AuthenticationState estado) => builder =>
        {
            if (TemPapel(estado, "Clientes.Cadastrar") || TemPapel(estado, "Clientes.Editar"))
            {
                builder.OpenComponent<RadzenButton>(0);
                builder.AddAttribute(1, "ButtonStyle", ButtonStyle.Success);
                builder.AddAttribute(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => Salvar(false)));
                builder.AddAttribute(3, "Text", "Salvar");
                builder.CloseComponent();
                builder.OpenComponent<RadzenButton>(4);
                builder.AddAttribute(5, "ButtonStyle", ButtonStyle.Success);
                builder.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => Salvar(true)));
                builder.AddAttribute(7, "Text", "Salvar e Sair");
                builder.CloseComponent();
            }
            builder.OpenComponent<RadzenButton>(8);
            builder.AddAttribute(9, "ButtonStyle", ButtonStyle.Danger);
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Sair));
            builder.AddAttribute(11, "Text", "Cancelar");
            builder.CloseComponent();
        };

        /// <summary>
        /// The installation, contract and invoice tabs are rendered only when ClienteId is above 0,
        /// since their grids query by that id. A new client gets these tabs after the first save
        /// sets ClienteId.
        /// </summary>
        private RenderFragment RenderAbas(AuthenticationState estado) => builder =>
        {
            builder.OpenComponent<RadzenTabsItem>(0);
            builder.AddAttribute(1, "Text", "Dados gerais");
            builder.AddAttribute(2, "ChildContent", RenderDadosGerais());
            builder.CloseComponent();
            builder.OpenComponent<RadzenTabsItem>(3);
            builder.AddAttribute(4, "Text", "Endereço");
            builder.AddAttribute(5, "ChildContent", RenderEndereco());
            builder.CloseComponent();
            if (ClienteId > 0)
            {
                builder.OpenComponent<RadzenTabsItem>(6);
                builder.AddAttribute(7, "Text", "Instalações");
                builder.AddAttribute(8, "Disabled", false);
                builder.AddAttribute(9, "ChildContent", RenderInstalacoes());
                builder.CloseComponent();
                builder.OpenComponent<RadzenTabsItem>(10);
                builder.AddAttribute(11, "Text", "Contratos");
                builder.AddAttribute(12, "Disabled", false);
                builder.AddAttribute(13, "ChildContent", RenderContratos());
                builder.CloseComponent();
                builder.OpenComponent<RadzenTabsItem>(14);
                builder.AddAttribute(15, "Text", "Faturas");
                builder.AddAttribute(16, "ChildContent", RenderFaturas(estado));
                builder.CloseComponent();
            }
        };

        private RenderFragment RenderDadosGerais() => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-sm-12 col-md-6 col-lg-4");
            builder.OpenComponent<RadzenRow>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(linha =>
            {
                linha.OpenComponent<RadzenColumn>(0);
                linha.AddAttribute(1, "SizeMD", 6);
                linha.AddAttribute(2, "SizeSM", 12);
                linha.AddAttribute(3, "ChildContent", (RenderFragment)(coluna =>
                {
                    coluna.OpenComponent<RadzenLabel>(0);
                    coluna.AddAttribute(1, "Component", "tipoPessoa");
                    coluna.AddAttribute(2, "Text", "Tipo Pessoa");
                    coluna.CloseComponent();
                    coluna.OpenComponent<RadzenSelectBar<string>>(3);
                    coluna.AddAttribute(4, "Name", "tipoPessoa");
                    // The select bar writes tipoPessoa directly, and the rerender that follows
                    // swaps the labels and masks built in this method.
                    Vincular(coluna, 5, tipoPessoa, v => tipoPessoa = v, () => tipoPessoa);
                    coluna.AddAttribute(8, "Items", (RenderFragment)(itens =>
                    {
                        itens.OpenComponent<RadzenSelectBarItem>(0);
                        itens.AddAttribute(1, "Value", (object)"cpf");
                        itens.AddAttribute(2, "Text", "Física");
                        itens.CloseComponent();
                        itens.OpenComponent<RadzenSelectBarItem>(3);
                        itens.AddAttribute(4, "Value", (object)"cnpj");
                        itens.AddAttribute(5, "Text", "Jurídica");
                        itens.CloseComponent();
                    }));
                    coluna.CloseComponent();
                }));
                linha.CloseComponent();
                linha.OpenComponent<RadzenColumn>(4);
                linha.AddAttribute(5, "SizeMD", 6);
                linha.AddAttribute(6, "SizeSM", 12);
                linha.AddAttribute(7, "ChildContent", (RenderFragment)(coluna =>
                {
                    Campo(coluna, 0, tipoPessoa == "cpf" ? "CPF" : "CNPJ", "w-100",
                        Mascara(tipoPessoa == "cpf" ? "***.***.***-**" : "**.***.***/****-**", Cliente.CpfCnpj, v => Cliente.CpfCnpj = v, () => Cliente.CpfCnpj));
                }));
                linha.CloseComponent();
            }));
            builder.CloseComponent();
            Campo(builder, 6, tipoPessoa == "cpf" ? "Nome Completo" : "Razão Social", "w-100",
                CaixaTexto(Cliente.Nome, v => Cliente.Nome = v, () => Cliente.Nome));
            Campo(builder, 11, "Telefone Celular", "w-50",
                Mascara("(**)*****-****", Cliente.TelefoneCelular, v => Cliente.TelefoneCelular = v, () => Cliente.TelefoneCelular));
            Campo(builder, 16, "Telefone Fixo", "w-50",
                Mascara("(**)****-****", Cliente.TelefoneFixo, v => Cliente.TelefoneFixo = v, () => Cliente.TelefoneFixo));
            // Binds a nullable DateOnly, so an empty picker stores null.
            Campo(builder, 21, "Data Nascimento", null, campo =>
            {
                campo.OpenComponent<RadzenDatePicker<DateOnly?>>(0);
                campo.AddAttribute(1, "ShowTime", false);
                campo.AddAttribute(2, "DateFormat", "dd/MM/yyyy");
                Vincular(campo, 3, Cliente.DataNascimento, v => Cliente.DataNascimento = v, () => Cliente.DataNascimento);
                campo.CloseComponent();
            });
            // The label shows Ativo or Inativo from the current value of the switch bound below
            // it.
            builder.OpenComponent<RadzenCard>(26);
            builder.AddAttribute(27, "class", "w-100 px-2 py-1 my-1");
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(cartao =>
            {
                cartao.OpenComponent<RadzenLabel>(0);
                cartao.AddAttribute(1, "Text", Cliente.Ativo ? " Ativo" : "Inativo");
                cartao.AddAttribute(2, "Component", "ativo");
                cartao.CloseComponent();
                cartao.OpenComponent<RadzenSwitch>(3);
                cartao.AddAttribute(4, "Name", "ativo");
                Vincular(cartao, 5, Cliente.Ativo, v => Cliente.Ativo = v, () => Cliente.Ativo);
                cartao.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-sm-12 col-md-6 col-lg-4");
            Campo(builder, 31, "Email", "w-100",
                CaixaTexto(Cliente.Email, v => Cliente.Email = v, () => Cliente.Email));
            // The dropdown stores the group's Id in GrupoClienteId and shows its Nome; its list
            // comes from CarregarGruposClientes.
            Campo(builder, 36, "Grupo de Cliente", "w-100", campo =>
            {
                campo.OpenComponent<RadzenDropDown<int?>>(0);
                campo.AddAttribute(1, "Data", grupoClientes);
                campo.AddAttribute(2, "ValueProperty", "Id");
                campo.AddAttribute(3, "TextProperty", "Nome");
                Vincular(campo, 4, Cliente.GrupoClienteId, v => Cliente.GrupoClienteId = v, () => Cliente.GrupoClienteId);
                campo.CloseComponent();
            });
            Campo(builder, 41, "Numero Cliente CEMIG", "w-100",
                CaixaTexto(Cliente.NumeroClienteConcessionaria, v => Cliente.NumeroClienteConcessionaria = v, () => Cliente.NumeroClienteConcessionaria));
            Campo(builder, 46, "Usuário Portal CEMIG", "w-100",
                CaixaTexto(Cliente.UsuarioPortalCemig, v => Cliente.UsuarioPortalCemig = v, () => Cliente.UsuarioPortalCemig));
            Campo(builder, 51, "Senha Portal CEMIG", "w-100",
                CaixaTexto(Cliente.SenhaPortalCemig, v => Cliente.SenhaPortalCemig = v, () => Cliente.SenhaPortalCemig));
            Campo(builder, 56, "Anotações", "w-100", campo =>
            {
                campo.OpenComponent<RadzenTextArea>(0);
                campo.AddAttribute(1, "Rows", 3);
                Vincular(campo, 2, Cliente.Observacoes, v => Cliente.Observacoes = v, () => Cliente.Observacoes);
                campo.CloseComponent();
            });
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Address tab with street fields in one column and the UF and municipality dropdowns in
        /// the other. The CEP field's blur handler can fill most of the other fields.
        /// </summary>
        private RenderFragment RenderEndereco() => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-sm-12 col-md-6 col-lg-4");
            Campo(builder, 4, "CEP", null, campo =>
            {
                campo.OpenComponent<RadzenMask>(0);
                // Leaving the CEP field runs OnCepBlur, which may fill street, district, UF and
                // municipality.
                campo.AddAttribute(1, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnCepBlur));
                campo.AddAttribute(2, "Change", EventCallback.Factory.Create<string>(this, () => cepChanged = true));
                campo.AddAttribute(3, "Mask", "*****-***");
                campo.AddAttribute(4, "CharacterPattern", "[0-9]");
                Vincular(campo, 5, Cliente.EndCep, v => Cliente.EndCep = v, () => Cliente.EndCep);
                campo.CloseComponent();
            });
            Campo(builder, 9, "Logradouro", "w-100",
                CaixaTexto(Cliente.EndLogradouro, v => Cliente.EndLogradouro = v, () => Cliente.EndLogradouro));
            Campo(builder, 14, "Número", "w-60",
                CaixaTexto(Cliente.EndNumero, v => Cliente.EndNumero = v, () => Cliente.EndNumero));
            Campo(builder, 19, "Complemento", "w-40",
                CaixaTexto(Cliente.EndComplemento, v => Cliente.EndComplemento = v, () => Cliente.EndComplemento));
            Campo(builder, 24, "Bairro", "w-100",
                CaixaTexto(Cliente.EndBairro, v => Cliente.EndBairro = v, () => Cliente.EndBairro));
            builder.CloseElement();
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-sm-12 col-md-6 col-lg-4 px-2");
            Campo(builder, 31, "UF", "w-100", campo =>
            {
                campo.OpenComponent<RadzenDropDown<int?>>(0);
                campo.AddAttribute(1, "AllowClear", true);
                campo.AddAttribute(2, "AllowFiltering", true);
                campo.AddAttribute(3, "Data", Ufs);
                campo.AddAttribute(4, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                campo.AddAttribute(5, "TextProperty", "Sigla");
                campo.AddAttribute(6, "ValueProperty", "Id");
                // Binds through UfSelecionado rather than the field, so picking or clearing a UF
                // reloads or empties the municipality list.
                Vincular(campo, 7, UfSelecionado, v => UfSelecionado = v, () => UfSelecionado);
                campo.CloseComponent();
            });
            Campo(builder, 36, "Município", "w-100", campo =>
            {
                campo.OpenComponent<RadzenDropDown<int?>>(0);
                campo.AddAttribute(1, "Count", countMunicipios);
                // The municipality dropdown stays disabled until a UF is chosen.
                campo.AddAttribute(2, "Disabled", !ufSelecionado.HasValue);
                campo.AddAttribute(3, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                campo.AddAttribute(4, "AllowFiltering", true);
                campo.AddAttribute(5, "TextProperty", "Nome");
                campo.AddAttribute(6, "ValueProperty", "Id");
                campo.AddAttribute(7, "Style", "width:100%;");
                // LoadData together with AllowVirtualization makes the dropdown request pages
                // through LoadDataMunicipios as the user scrolls or filters, and Count gives their
                // total.
                campo.AddAttribute(8, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadDataMunicipios));
                campo.AddAttribute(9, "Data", Municipios);
                campo.AddAttribute(10, "AllowVirtualization", true);
                Vincular(campo, 11, Cliente.MunicipioId, v => Cliente.MunicipioId = v, () => Cliente.MunicipioId);
                campo.CloseComponent();
            });
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Installation grid with paging, sorting and filtering switched off, filled by
        /// LoadDataInstalacoes in one request. The header holds new, edit and delete buttons, and
        /// edit and delete need a selected row. The grid reference is captured so the dialog
        /// handlers can call RefreshDataAsync.
        /// </summary>
        private RenderFragment RenderInstalacoes() => builder =>
        {
            builder.OpenComponent<RadzenDataGrid<InstalacaoDto>>(0);
            builder.AddAttribute(1, "Density", Density.Compact);
            builder.AddAttribute(2, "Style", "width: 100%; height:100%");
            builder.AddAttribute(3, "Data", listaInstalacoes);
            builder.AddAttribute(4, "PageSize", itensPaginaInterno);
            builder.AddAttribute(5, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<InstalacaoDto>>(this, args => InstalacaoDoubleClick(args.Data)));
            builder.AddAttribute(6, "AllowPaging", false);
            builder.AddAttribute(7, "AllowSorting", false);
            builder.AddAttribute(8, "AllowFiltering", false);
            builder.AddAttribute(9, "AllowColumnResize", true);
            builder.AddAttribute(10, "AllowRowSelectOnRowClick", true);
            builder.AddAttribute(11, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(12, "FilterMode", FilterMode.Simple);
            builder.AddAttribute(13, "AllowColumnPicking", true);
            builder.AddAttribute(14, "Count", CountInstalacoes);
            builder.AddAttribute(15, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadDataInstalacoes));
            builder.AddAttribute(16, "ColumnsShowingText", "Colunas");
            builder.AddAttribute(17, "EmptyText", "nenhuma fatura");
            builder.AddAttribute(18, "ColumnsPickerMaxSelectedLabels", 5);
            builder.AddAttribute(19, "AllColumnsText", "Todas");
            builder.AddAttribute(20, "Value", InstalacoesSelecionadas);
            // Two-way selection binding: the grid writes the chosen rows back into
            // InstalacoesSelecionadas, which the header buttons read on the next render.
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<IList<InstalacaoDto>>(this, v => InstalacoesSelecionadas = v));
            builder.AddAttribute(22, "HeaderTemplate", (RenderFragment)(cabecalho =>
            {
                cabecalho.OpenComponent<RadzenStack>(0);
                cabecalho.AddAttribute(1, "Orientation", Orientation.Horizontal);
                cabecalho.AddAttribute(2, "Gap", "1rem");
                cabecalho.AddAttribute(3, "ChildContent", (RenderFragment)(botoes =>
                {
                    botoes.OpenComponent<RadzenButton>(0);
                    botoes.AddAttribute(1, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, NovaInstalacao));
                    botoes.AddAttribute(2, "Icon", "add_circle");
                    botoes.AddAttribute(3, "ButtonStyle", ButtonStyle.Primary);
                    botoes.AddAttribute(4, "Text", "Nova Instalação");
                    botoes.CloseComponent();
                    botoes.OpenComponent<RadzenButton>(5);
                    botoes.AddAttribute(6, "Disabled", !instalacaoSelecionada);
                    botoes.AddAttribute(7, "Icon", "edit");
                    botoes.AddAttribute(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarInstalacao));
                    botoes.AddAttribute(9, "ButtonStyle", ButtonStyle.Primary);
                    botoes.AddAttribute(10, "Text", "Editar");
                    botoes.CloseComponent();
                    botoes.OpenComponent<RadzenButton>(11);
                    botoes.AddAttribute(12, "Icon", "delete");
                    botoes.AddAttribute(13, "Disabled", InstalacoesSelecionadas == null || InstalacoesSelecionadas.Count < 1);
                    botoes.AddAttribute(14, "ButtonStyle", ButtonStyle.Danger);
                    botoes.AddAttribute(15, "Text", "Excluir");
                    botoes.AddAttribute(16, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExcluirInstalacao));
                    botoes.CloseComponent();
                }));
                cabecalho.CloseComponent();
            }));
            builder.AddAttribute(23, "Columns", (RenderFragment)(colunas =>
            {
                colunas.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(0);
                colunas.AddAttribute(1, "Width", "80px");
                colunas.AddAttribute(2, "Filterable", true);
                colunas.AddAttribute(3, "Title", "ID");
                colunas.AddAttribute(4, "Property", "Id");
                colunas.AddAttribute(5, "FilterProperty", "Id");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(6);
                colunas.AddAttribute(7, "MinWidth", "120px");
                colunas.AddAttribute(8, "Filterable", true);
                colunas.AddAttribute(9, "Title", "Num. Instalação");
                colunas.AddAttribute(10, "Property", "NumeroInstalacao");
                colunas.AddAttribute(11, "FilterProperty", "NumeroInstalacao");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(12);
                colunas.AddAttribute(13, "Width", "");
                colunas.AddAttribute(14, "Filterable", true);
                colunas.AddAttribute(15, "Title", "Tipo Inst.");
                colunas.AddAttribute(16, "Property", "TipoInstalacaoDescricao");
                colunas.AddAttribute(17, "FilterProperty", "TipoInstalacao.Descricao");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(18);
                colunas.AddAttribute(19, "Filterable", true);
                colunas.AddAttribute(20, "Title", "Tipo Ligação");
                colunas.AddAttribute(21, "Property", "TipoLigacaoPadrao");
                colunas.AddAttribute(22, "FilterProperty", "TipoInstalacao.TipoLigacaoPadrao");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<InstalacaoDto>>(23);
                colunas.AddAttribute(24, "Filterable", true);
                colunas.AddAttribute(25, "Title", "Flags");
                colunas.AddAttribute(26, "FilterOperator", FilterOperator.Custom);
                colunas.AddAttribute(27, "Property", "TipoLigacaoPadrao");
                colunas.AddAttribute(28, "FilterProperty", "TipoInstalacao.TipoLigacaoPadrao");
                // Shows one badge per flag. An installation that is both consumer and generator
                // gets two badges; one that is neither gets an empty cell.
                colunas.AddAttribute(29, "Template", (RenderFragment<InstalacaoDto>)(c => item =>
                {
                    if (c.Consumidora)
                    {
                        item.OpenComponent<RadzenBadge>(0);
                        item.AddAttribute(1, "ChildContent", (RenderFragment)(badge =>
                        {
                            badge.OpenComponent<RadzenIcon>(0);
                            badge.AddAttribute(1, "Icon", "energy_savings_leaf");
                            badge.CloseComponent();
                            badge.AddContent(2, "Consumidora");
                        }));
                        item.CloseComponent();
                    }
                    if (c.Geradora)
                    {
                        item.OpenComponent<RadzenBadge>(2);
                        item.AddAttribute(3, "ChildContent", (RenderFragment)(badge =>
                        {
                            badge.OpenComponent<RadzenIcon>(0);
                            badge.AddAttribute(1, "Icon", "solar_power");
                            badge.CloseComponent();
                            badge.AddContent(2, "Geradora");
                        }));
                        item.CloseComponent();
                    }
                }));
                // An empty filter template, so this column shows no filter input.
                colunas.AddAttribute(30, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<InstalacaoDto>>)(coluna => filtro => { }));
                colunas.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(24, r => gridInstalacoes = (RadzenDataGrid<InstalacaoDto>)r);
            builder.CloseComponent();
        };

        /// <summary>
        /// Contract grid filled by LoadDataContratos. Double-click and the Edit button both lead to
        /// EditarContrato, and the captured reference lets NovoContrato and EditarContrato reload
        /// it.
        /// </summary>
        private RenderFragment RenderContratos() => builder =>
        {
            builder.OpenComponent<RadzenDataGrid<ContratoDto>>(0);
            builder.AddAttribute(1, "Density", Density.Compact);
            builder.AddAttribute(2, "Style", "width: 100%; height:100%");
            builder.AddAttribute(3, "Data", listaContratos);
            builder.AddAttribute(4, "PageSize", itensPaginaInterno);
            builder.AddAttribute(5, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ContratoDto>>(this, args => ContratoDoubleClick(args.Data)));
            builder.AddAttribute(6, "AllowPaging", false);
            builder.AddAttribute(7, "AllowSorting", false);
            builder.AddAttribute(8, "AllowFiltering", false);
            builder.AddAttribute(9, "AllowRowSelectOnRowClick", true);
            builder.AddAttribute(10, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(11, "FilterMode", FilterMode.Simple);
            builder.AddAttribute(12, "AllowColumnPicking", true);
            builder.AddAttribute(13, "Count", CountContratos);
            builder.AddAttribute(14, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadDataContratos));
            builder.AddAttribute(15, "ColumnsShowingText", "Colunas");
            builder.AddAttribute(16, "EmptyText", "nenhum contrato cadastrado");
            builder.AddAttribute(17, "ColumnsPickerMaxSelectedLabels", 5);
            builder.AddAttribute(18, "AllColumnsText", "Todas");
            builder.AddAttribute(19, "Value", ContratosSelecionados);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<IList<ContratoDto>>(this, v => ContratosSelecionados = v));
            builder.AddAttribute(21, "HeaderTemplate", (RenderFragment)(cabecalho =>
            {
                cabecalho.OpenComponent<RadzenStack>(0);
                cabecalho.AddAttribute(1, "Gap", "1rem");
                cabecalho.AddAttribute(2, "Orientation", Orientation.Horizontal);
                cabecalho.AddAttribute(3, "ChildContent", (RenderFragment)(botoes =>
                {
                    botoes.OpenComponent<RadzenButton>(0);
                    botoes.AddAttribute(1, "Icon", "add_circle");
                    botoes.AddAttribute(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, NovoContrato));
                    botoes.AddAttribute(3, "ButtonStyle", ButtonStyle.Primary);
                    botoes.AddAttribute(4, "Text", "Novo Contrato");
                    botoes.CloseComponent();
                    botoes.OpenComponent<RadzenButton>(5);
                    botoes.AddAttribute(6, "Icon", "edit");
                    botoes.AddAttribute(7, "Disabled", !contratoSelecionado);
                    botoes.AddAttribute(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, EditarContrato));
                    botoes.AddAttribute(9, "ButtonStyle", ButtonStyle.Primary);
                    botoes.AddAttribute(10, "Text", "Editar");
                    botoes.CloseComponent();
                }));
                cabecalho.CloseComponent();
            }));
            builder.AddAttribute(22, "Columns", (RenderFragment)(colunas =>
            {
                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(0);
                colunas.AddAttribute(1, "Filterable", true);
                colunas.AddAttribute(2, "Title", "Estado");
                colunas.AddAttribute(3, "Property", "Status");
                colunas.AddAttribute(4, "FilterOperator", FilterOperator.In);
                colunas.AddAttribute(5, "FilterProperty", "Status");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(6);
                colunas.AddAttribute(7, "Filterable", true);
                colunas.AddAttribute(8, "Title", "Num. Instalação");
                colunas.AddAttribute(9, "Property", "InstalacaoNumero");
                colunas.AddAttribute(10, "FilterProperty", "Instalacao.Numero");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(11);
                colunas.AddAttribute(12, "Filterable", true);
                colunas.AddAttribute(13, "Title", "Carteira Cobrança");
                colunas.AddAttribute(14, "Property", "CarteiraCobrancaNome");
                colunas.AddAttribute(15, "FilterProperty", "CarteiraCobranca.Nome");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(16);
                colunas.AddAttribute(17, "Filterable", true);
                colunas.AddAttribute(18, "Title", "Consórcio");
                colunas.AddAttribute(19, "Property", "ConsorcioNome");
                colunas.AddAttribute(20, "FilterProperty", "Consorcio.Nome");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(21);
                colunas.AddAttribute(22, "Filterable", true);
                colunas.AddAttribute(23, "Title", "Tipo");
                colunas.AddAttribute(24, "Property", "TipoContrato");
                colunas.AddAttribute(25, "FilterProperty", "TipoContrato");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(26);
                colunas.AddAttribute(27, "Filterable", false);
                colunas.AddAttribute(28, "Title", "Valores");
                // Installation contracts show the down payment and the installments; energy
                // compensation contracts show the discount and the kWh value. Any other
                // TipoContrato leaves the cell empty.
                colunas.AddAttribute(29, "Template", (RenderFragment<ContratoDto>)(c => item =>
                {
                    if (c.TipoContrato == TipoContrato.Instalacao)
                    {
                        item.OpenComponent<RadzenBadge>(0);
                        item.AddAttribute(1, "BadgeStyle", BadgeStyle.Info);
                        item.AddAttribute(2, "IsPill", true);
                        item.AddAttribute(3, "Shade", Shade.Light);
                        item.AddAttribute(4, "ChildContent", (RenderFragment)(badge =>
                        {
                            badge.AddContent(0, "Entrada: ");
                            badge.AddContent(1, c.ValorEntrada.ToString("c2"));
                        }));
                        item.CloseComponent();
                        item.OpenComponent<RadzenBadge>(5);
                        item.AddAttribute(6, "BadgeStyle", BadgeStyle.Info);
                        item.AddAttribute(7, "IsPill", true);
                        item.AddAttribute(8, "Shade", Shade.Light);
                        item.AddAttribute(9, "ChildContent", (RenderFragment)(badge =>
                        {
                            badge.AddContent(0, c.Parcelas.ToString());
                            badge.AddContent(1, " parcelas de ");
                            badge.AddContent(2, c.ValorParcela.ToString("c2"));
                        }));
                        item.CloseComponent();
                    }
                    if (c.TipoContrato == TipoContrato.CompensacaoEnergetica)
                    {
                        item.OpenComponent<RadzenBadge>(10);
                        item.AddAttribute(11, "BadgeStyle", BadgeStyle.Info);
                        item.AddAttribute(12, "IsPill", true);
                        item.AddAttribute(13, "Shade", Shade.Light);
                        item.AddAttribute(14, "ChildContent", (RenderFragment)(badge =>
                        {
                            badge.AddContent(0, "Desconto: ");
                            badge.AddContent(1, c.Desconto.ToString("n") + "%");
                        }));
                        item.CloseComponent();
                        item.OpenComponent<RadzenBadge>(15);
                        item.AddAttribute(16, "BadgeStyle", BadgeStyle.Info);
                        item.AddAttribute(17, "IsPill", true);
                        item.AddAttribute(18, "Shade", Shade.Light);
                        item.AddAttribute(19, "ChildContent", (RenderFragment)(badge =>
                        {
                            badge.AddContent(0, "Valor KWh: ");
                            badge.AddContent(1, c.ValorKwh.ToString("c2"));
                        }));
                        item.CloseComponent();
                    }
                }));
                colunas.CloseComponent();

                // Hidden by default; users can turn it on through the column picker.
                colunas.OpenComponent<RadzenDataGridColumn<ContratoDto>>(30);
                colunas.AddAttribute(31, "Visible", false);
                colunas.AddAttribute(32, "Filterable", true);
                colunas.AddAttribute(33, "Title", "Criado por");
                colunas.AddAttribute(34, "Property", "CriadoPorUsuarioNome");
                colunas.AddAttribute(35, "FilterProperty", "CriadoPorUsuario.Nome");
                colunas.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(23, r => gridContratos = (RadzenDataGrid<ContratoDto>)r);
            builder.CloseComponent();
        };

        /// <summary>
        /// Invoice grid with paging, sorting and filtering, loaded through LoadDataTitulos with the
        /// server's Total as Count. Right-clicking a cell opens the menu from OnCellContextMenu.
        /// The import button shows only for the Titulos.Importar role, and ImpedirAlterarVencimento
        /// disables the due-date button.
        /// </summary>
        private RenderFragment RenderFaturas(AuthenticationState estado) => builder =>
        {
            builder.OpenComponent<RadzenDataGrid<TituloDto>>(0);
            builder.AddAttribute(1, "Density", Density.Compact);
            builder.AddAttribute(2, "Style", "width: 100%; height:100%");
            builder.AddAttribute(3, "Data", listaTitulos);
            builder.AddAttribute(4, "PageSize", itensPaginaInterno);
            builder.AddAttribute(5, "AllowColumnResize", true);
            builder.AddAttribute(6, "AllowPaging", true);
            builder.AddAttribute(7, "AllowSorting", true);
            builder.AddAttribute(8, "AllowFiltering", true);
            builder.AddAttribute(9, "AllowRowSelectOnRowClick", true);
            builder.AddAttribute(10, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(11, "CellContextMenu", EventCallback.Factory.Create<DataGridCellMouseEventArgs<TituloDto>>(this, OnCellContextMenu));
            builder.AddAttribute(12, "FilterMode", FilterMode.Simple);
            builder.AddAttribute(13, "AllowColumnPicking", true);
            builder.AddAttribute(14, "Count", CountTitulos);
            builder.AddAttribute(15, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadDataTitulos));
            builder.AddAttribute(16, "ColumnsShowingText", "Colunas");
            builder.AddAttribute(17, "EmptyText", "nenhuma fatura");
            builder.AddAttribute(18, "ColumnsPickerMaxSelectedLabels", 5);
            builder.AddAttribute(19, "AllColumnsText", "Todas");
            builder.AddAttribute(20, "Value", TitulosSelecionados);
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<IList<TituloDto>>(this, v => TitulosSelecionados = v));
            builder.AddAttribute(22, "HeaderTemplate", (RenderFragment)(cabecalho =>
            {
                cabecalho.OpenComponent<RadzenStack>(0);
                cabecalho.AddAttribute(1, "Orientation", Orientation.Horizontal);
                cabecalho.AddAttribute(2, "Gap", "1rem");
                cabecalho.AddAttribute(3, "ChildContent", (RenderFragment)(botoes =>
                {
                    if (TemPapel(estado, "Titulos.Importar"))
                    {
                        botoes.OpenComponent<RadzenButton>(0);
                        botoes.AddAttribute(1, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConsultarBoletos(true)));
                        botoes.AddAttribute(2, "Icon", "add_circle");
                        botoes.AddAttribute(3, "Text", "Importar faturas");
                        botoes.CloseComponent();
                    }
                    botoes.OpenComponent<RadzenButton>(4);
                    botoes.AddAttribute(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AlterarVencimento));
                    botoes.AddAttribute(6, "Size", ButtonSize.Small);
                    botoes.AddAttribute(7, "Disabled", ImpedirAlterarVencimento);
                    botoes.AddAttribute(8, "Icon", "edit");
                    botoes.AddAttribute(9, "Text", "Alterar Vencimento");
                    botoes.CloseComponent();
                }));
                cabecalho.CloseComponent();
            }));
            builder.AddAttribute(23, "Columns", (RenderFragment)(colunas =>
            {
                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(0);
                colunas.AddAttribute(1, "MinWidth", "80px");
                colunas.AddAttribute(2, "Width", "80px");
                colunas.AddAttribute(3, "Filterable", true);
                colunas.AddAttribute(4, "Title", "ID");
                colunas.AddAttribute(5, "Property", "Id");
                colunas.AddAttribute(6, "FilterProperty", "Id");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(7);
                colunas.AddAttribute(8, "MinWidth", "80px");
                colunas.AddAttribute(9, "Filterable", true);
                colunas.AddAttribute(10, "Title", "Estado");
                colunas.AddAttribute(11, "FilterOperator", FilterOperator.Custom);
                colunas.AddAttribute(12, "Property", "Estado");
                colunas.AddAttribute(13, "FilterProperty", "Estado");
                // The badge colour comes from GetBadgeStyle and the text from ToStringF for the
                // invoice's state.
                colunas.AddAttribute(14, "Template", (RenderFragment<TituloDto>)(data => item =>
                {
                    item.OpenComponent<RadzenBadge>(0);
                    item.AddAttribute(1, "BadgeStyle", GetBadgeStyle(data.Estado));
                    item.AddAttribute(2, "Text", data.Estado.ToStringF());
                    item.CloseComponent();
                }));
                // Custom filter for this column: the multi-select binds estadosSelecionados, and
                // on Change FiltroEstadoChanged writes the expression onto column c.
                colunas.AddAttribute(15, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<TituloDto>>)(c => filtro =>
                {
                    filtro.OpenComponent<RadzenDropDown<IEnumerable<EstadoTitulo>>>(0);
                    filtro.AddAttribute(1, "Multiple", true);
                    filtro.AddAttribute(2, "Style", "width:100%;");
                    filtro.AddAttribute(3, "Change", EventCallback.Factory.Create<object>(this, _ => FiltroEstadoChanged(c)));
                    filtro.AddAttribute(4, "Placeholder", "Todos");
                    filtro.AddAttribute(5, "Data", estadosTitulo);
                    Vincular(filtro, 6, estadosSelecionados, v => estadosSelecionados = v, () => estadosSelecionados);
                    // Each state in the list is shown through ToStringF rather than as the bare
                    // enum name.
                    filtro.AddAttribute(9, "Template", (RenderFragment<dynamic>)(e => texto => texto.AddContent(0, ((EstadoTitulo)e).ToStringF())));
                    filtro.CloseComponent();
                }));
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(16);
                colunas.AddAttribute(17, "Title", "Vencido");
                colunas.AddAttribute(18, "MinWidth", "80px");
                colunas.AddAttribute(19, "Width", "80px");
                colunas.AddAttribute(20, "Property", "Vencido");
                colunas.AddAttribute(21, "FilterProperty", "Vencido");
                colunas.AddAttribute(22, "Sortable", false);
                colunas.AddAttribute(23, "Filterable", true);
                colunas.AddAttribute(24, "FilterOperator", FilterOperator.Custom);
                colunas.AddAttribute(25, "Template", (RenderFragment<TituloDto>)(data => item =>
                {
                    item.OpenComponent<RadzenBadge>(0);
                    item.AddAttribute(1, "BadgeStyle", data.Vencido ? BadgeStyle.Danger : BadgeStyle.Success);
                    item.AddAttribute(2, "Text", data.Vencido ? "Vencido" : "Normal");
                    item.CloseComponent();
                }));
                // Tri-state checkbox bound to filtroVencido; each change passes this column to
                // FiltroVencidoChanged, which sets or clears its custom expression.
                colunas.AddAttribute(26, "FilterTemplate", (RenderFragment<RadzenDataGridColumn<TituloDto>>)(c => filtro =>
                {
                    filtro.OpenComponent<RadzenCheckBox<bool?>>(0);
                    filtro.AddAttribute(1, "TriState", true);
                    filtro.AddAttribute(2, "Change", EventCallback.Factory.Create<bool?>(this, _ => FiltroVencidoChanged(c)));
                    Vincular(filtro, 3, filtroVencido, v => filtroVencido = v, () => filtroVencido);
                    filtro.CloseComponent();
                }));
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(27);
                colunas.AddAttribute(28, "Title", "Impresso");
                colunas.AddAttribute(29, "MinWidth", "80px");
                colunas.AddAttribute(30, "Width", "80px");
                colunas.AddAttribute(31, "Filterable", false);
                colunas.AddAttribute(32, "Property", "Impresso");
                colunas.AddAttribute(33, "FilterProperty", "Impresso");
                colunas.AddAttribute(34, "Template", (RenderFragment<TituloDto>)(data => item =>
                {
                    item.OpenComponent<RadzenBadge>(0);
                    item.AddAttribute(1, "BadgeStyle", data.Impresso ? BadgeStyle.Success : BadgeStyle.Danger);
                    item.AddAttribute(2, "Text", data.Impresso ? "Sim" : "Não");
                    item.CloseComponent();
                }));
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(35);
                colunas.AddAttribute(36, "MinWidth", "300px");
                colunas.AddAttribute(37, "Filterable", true);
                colunas.AddAttribute(38, "Title", "Instalação");
                // Sort and filter use the navigation path on the entity, while Property names the
                // flattened DTO field that is displayed.
                colunas.AddAttribute(39, "SortProperty", "Contrato.Instalacao.NumeroInstalacao");
                colunas.AddAttribute(40, "Property", "ContratoNumInstalacao");
                colunas.AddAttribute(41, "FilterProperty", "Contrato.Instalacao.NumeroInstalacao");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(42);
                colunas.AddAttribute(43, "Filterable", true);
                colunas.AddAttribute(44, "Title", "Vencimento");
                colunas.AddAttribute(45, "Property", "DataVencimento");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(46);
                colunas.AddAttribute(47, "Filterable", true);
                colunas.AddAttribute(48, "Title", "Ref.");
                colunas.AddAttribute(49, "Property", "MesReferencia");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(50);
                colunas.AddAttribute(51, "Visible", false);
                colunas.AddAttribute(52, "Filterable", true);
                colunas.AddAttribute(53, "Title", "Data Credito");
                colunas.AddAttribute(54, "Property", "DataCredito");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(55);
                colunas.AddAttribute(56, "Visible", false);
                colunas.AddAttribute(57, "Filterable", true);
                colunas.AddAttribute(58, "Title", "Nosso Núm.");
                colunas.AddAttribute(59, "Property", "NossoNumero");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(60);
                colunas.AddAttribute(61, "Title", "Valor");
                colunas.AddAttribute(62, "Property", "ValorTitulo");
                // The c2 format shows currency with two decimals in the current culture, so 12.5
                // displays as 12.50 with the culture's currency symbol.
                colunas.AddAttribute(63, "FormatString", "{0:c2}");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(64);
                colunas.AddAttribute(65, "Title", "Consumo");
                colunas.AddAttribute(66, "Property", "Consumo");
                // The 0.0# format shows at least one and at most two decimals: 3 displays as 3.0
                // and 3.456 as 3.46.
                colunas.AddAttribute(67, "FormatString", "{0:0.0#}");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(68);
                colunas.AddAttribute(69, "Title", "Compensado");
                colunas.AddAttribute(70, "Property", "Compensado");
                colunas.AddAttribute(71, "FormatString", "{0:0.0#}");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(72);
                colunas.AddAttribute(73, "Title", "Cliente");
                colunas.AddAttribute(74, "Property", "ClienteNome");
                colunas.AddAttribute(75, "SortProperty", "Cliente.Nome");
                colunas.AddAttribute(76, "FilterProperty", "Cliente.Nome");
                colunas.CloseComponent();

                colunas.OpenComponent<RadzenDataGridColumn<TituloDto>>(77);
                colunas.AddAttribute(78, "Visible", false);
                colunas.AddAttribute(79, "Filterable", true);
                colunas.AddAttribute(80, "Title", "Importado");
                colunas.AddAttribute(81, "Property", "Importado");
                colunas.AddAttribute(82, "Template", (RenderFragment<TituloDto>)(data => item =>
                {
                    item.OpenComponent<RadzenBadge>(0);
                    item.AddAttribute(1, "BadgeStyle", data.Importado ? BadgeStyle.Success : BadgeStyle.Danger);
                    item.AddAttribute(2, "Text", data.Importado ? "Sim" : "Não");
                    item.CloseComponent();
                }));
                colunas.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(24, r => gridTitulos = (RadzenDataGrid<TituloDto>)r);
            builder.CloseComponent();
        };
    }
}
