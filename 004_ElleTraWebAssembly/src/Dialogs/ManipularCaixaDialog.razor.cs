/*
 * Runs one of several cash-register (caixa) operations, chosen by the string code Operacao, inside
 * a Radzen dialog. On initialisation it awaits the cascaded authentication state and, unless the
 * code is "4", loads every register except Caixa as possible counterparts. BuildRenderTree shows
 * the current balance plus either an amount input and counterpart dropdown or, for "4", a closing
 * summary and a print-report checkbox. The confirm button goes through Salvar to the handler for
 * the code; handlers that succeed close the dialog with true, and Cancelar closes it with false.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Components;

namespace ElleTra.WebAssembly.Dialogs
{
    public class ManipularCaixaDialog : ComponentBase
    {
        [Inject]
        IJSRuntime js { get; set; } = null!;

        [Inject]
        DialogService radzenDialog { get; set; } = null!;

        [Inject]
        NavigationManager Navigation { get; set; } = null!;

        [Inject]
        IToastNotification toast { get; set; } = null!;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is set only after the first
        /// render; the click handlers that use it run after that.
        /// </summary>
        private LoadingDialog loadingDialog = null!;

        /// <summary>
        /// Awaited once in CarregarDados, and the result is kept in AuthState.
        /// </summary>
        [CascadingParameter]
        public Task<AuthenticationState> AuthStateTask { get; set; } = null!;

        private AuthenticationState AuthState = null!;

        [Inject]
        public IContaManager contaManager { get; set; } = null!;

        /// <summary>
        /// The register being acted on: its Id is excluded from the counterpart list and sent as
        /// the source or target id in requests, and its Saldo and TrocoFixo drive the checks and
        /// the summary.
        /// </summary>
        [Parameter]
        public ContaDto Caixa { get; set; } = null!;

        /// <summary>
        /// Compared as a literal string everywhere: "1" to "6" pick handler, labels and layout, and
        /// any other value falls to the warning in Salvar.
        /// </summary>
        [Parameter]
        public string Operacao { get; set; } = null!;

        /// <summary>
        /// Read only on the "4" path, for the destination shown in the summary and the description
        /// in the report file name.
        /// </summary>
        [Parameter]
        public UsuarioDto? Usuario { get; set; } = null!;


        //variaveis de trabalho    

        private string? valorString;
        private string? outro;
        /// <summary>
        /// Amount typed in the CurrencyInput, updated through its ValueChanged callback; starts at
        /// 0.
        /// </summary>
        private decimal valor;
        /// <summary>
        /// Id chosen in the counterpart dropdown; 0 is treated as "nothing chosen" by the checks in
        /// SangrarCaixa and AjustarTroco.
        /// </summary>
        private int caixaId;
        /// <summary>
        /// Starts true, so the closing report is requested and saved unless the checkbox is
        /// cleared.
        /// </summary>
        private bool imprimirRelatorioFechamento = true;

        /// <summary>
        /// Stays null when Operacao is "4" or when loading fails; both the dropdown and the lookup
        /// in AjustarTroco read it.
        /// </summary>
        private IList<ContaDto> caixasRecebimento = null!;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await CarregarDados();
        }

        /// <summary>
        /// Limited to the first render so the JS helpers run once and focus is not moved on every
        /// re-render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                await js.InvokeVoidAsync("MaskAll");
                await js.InvokeVoidAsync("SetFocus", "txtValor");

            }
        }

        private async Task CarregarDados()
        {
            // The cascaded task is awaited here rather than used directly so later code can read
            // the state synchronously.
            AuthState = await AuthStateTask;

            // Code "4" renders no counterpart dropdown, so it skips the server call.
            if (Operacao != "4")
                await CarregarCaixas();
          
        }

        private async Task CarregarCaixas()
        {
            var ret = await contaManager.ObterTodosCaixasAsync();

            // On failure the warning is shown and caixasRecebimento keeps its null value.
            if (!ret.Succeeded)
            {
                await toast.ShowWarning(ret.Messages); 
                return;
            }


            // Drops the register being edited so it cannot be picked as its own counterpart; for
            // loaded ids 1, 2, 3 and Caixa.Id 2, the list holds 1 and 3.
            caixasRecebimento = ret.Data.Where(x => x.Id != Caixa.Id).ToList();

        }

        /// <summary>
        /// Codes "5" and "6" share AjustarTroco, which reads Operacao again to choose the
        /// direction.
        /// </summary>
        private async Task Salvar()
        {
            switch (Operacao)
            {
                case "1":
                    await FecharCaixa();
                    break;
                case "2":
                    await AbrirCaixa();
                    break;
                case "3":
                    await SangrarCaixa();
                    break;
                case "4":
                    await FecharCaixaUsuario();
                    break;
                case "5":
                    await AjustarTroco();
                    break;
                case "6":
                    await AjustarTroco();
                    break;
                default:
                    toast.ShowWarning("Operação inválida!");
                    break;
            }
        }

        private async Task AbrirCaixa()
        {

        }

        /// <summary>
        /// Shows the loading overlay, asks for the user's password in a nested dialog, sends the
        /// closing request, optionally saves the returned PDF through JS, and closes this dialog
        /// with true. The finally block hides the overlay on every exit, including the early
        /// returns.
        /// </summary>
        private async Task FecharCaixaUsuario()
        {
            try
            {
                loadingDialog.Open();

                // The nested dialog's close value comes back as an untyped result and is checked
                // in the lines below.
                var ret2 = await radzenDialog.OpenAsync<VerificadorSenhaUsuarioDialog>("Informe sua senha para prosseguir...");

                    // Only an explicit true continues; any other result, including a null from
                    // closing the password dialog, stops before the closing request.
                    if (ret2 is not bool senhaValidada)
                        return;

                    // A false result means the password check failed; the dialog stays open so the
                    // user can retry.
                    if (!senhaValidada)
                    {
                        await toast.ShowWarning("Senha incorreta");
                        return;
                    }

                    // Only the print flag is sent; the request carries no register id.
                    var result = await contaManager.FecharCaixaUsuarioAsync(new FecharCaixaRequest(imprimirRelatorioFechamento));

                    if (!result.Succeeded)
                    {
                        await toast.ShowWarning(result.Messages);
                        return;
                    }

                    // Local time is formatted dd-MM-yy_HH-mm, so 14:07 becomes "14-07" in the
                    // name, which also holds the user's register description.
                    if (imprimirRelatorioFechamento)
                    {
                        string fileName = $"fechamento_caixa_{Usuario.CaixaRecebimentoDescricao}_{DateTime.Now.ToString("dd-MM-yy_HH-mm")}.pdf";

                        // The collection expression builds the argument array for the JS SaveFile
                        // function: the report bytes first, then the file name.
                        await js.InvokeVoidAsync("SaveFile", [result.Data.Bytes, fileName]);
                    }


                loadingDialog.Close();
                // Close(true) lets the caller that opened this dialog tell a completed closing
                // apart from a cancel.
                radzenDialog.Close(true);
            
             
            }
            catch (Exception ex)
            {
                // Any exception, including one from the nested dialog or JS, becomes an error
                // toast and leaves this dialog open.
                await toast.ShowError(ex.Message);
            }
            finally
            {
                loadingDialog.Close();
            }
        }

        private async Task FecharCaixa()
        {

           
        }

        /// <summary>
        /// Moves valor from Caixa to the chosen register. A negative amount is rejected. A zero
        /// amount skips both the balance and destination checks and still sends the request,
        /// possibly with caixaId 0.
        /// </summary>
        private async Task SangrarCaixa()
        {
            try
            {
                if (valor < 0)
                {
                    await toast.ShowWarning("Não é possível fechar um caixa com valor negativo.");
                    return;
                }

                if (valor != 0)
                {
                    // An amount equal to the balance passes; with Saldo 100 and valor 150 the
                    // warning names 100 formatted as currency with two decimals.
                    if (Caixa.Saldo < valor)
                    {
                        await toast.ShowWarning("O caixa não possui o valor informado. Informe um valor menor ou igual a " + String.Format("{0:c2}", Caixa.Saldo) + ".");
                        return;
                    }
                    else if (caixaId == 0)
                    {
                        await toast.ShowWarning("O caixa de destino não foi informado. Informe um caixa e tente novamente.");
                        return;
                    }
                }

                // Arguments are amount, source id (Caixa.Id) and destination id (caixaId), in that
                // order.
                var result = await contaManager.SangrarCaixaAsync(new SangriaCaixaRequest(valor, Caixa.Id, caixaId));

                if (!result.Succeeded)
                {
                    await toast.ShowWarning(result.Messages);
                    return;
                }

                await toast.ShowSuccess("Sangria efetuado com sucesso!");
                radzenDialog.Close(true);
       

            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
          

        }

        /// <summary>
        /// Changes Caixa's change float by valor against the chosen account. The amount must be
        /// positive and an account must be chosen. For "5" the chosen account pays, so its balance
        /// must cover valor. For "6" Caixa pays, so Caixa.Saldo must cover it; with Saldo 50 and
        /// valor 80 the user is warned and nothing is sent.
        /// </summary>
        private async Task AjustarTroco()
        {
            try
            {
                if(valor <= 0)
                {
                    toast.ShowWarning("Não é possível ajustar o troco de um caixa com valor negativo ou zerado.");
                    return;
                }

                if (valor != 0)
                {
                    if(caixaId == 0)
                    {
                        toast.ShowWarning("O caixa de destino não foi informado. Informe um caixa e tente novamente.");
                        return;
                    }

                    // The chosen account's balance is taken from the list loaded at start, not
                    // fetched again.
                    var caixaOrigemFim = caixasRecebimento.FirstOrDefault(x => x.Id == caixaId);
                    if (Operacao == "5")
                    {
                        //aumentar
                        if (caixaOrigemFim.Saldo < valor)
                        {
                            toast.ShowWarning(caixaOrigemFim.Descricao + " não possui saldo suficiente. Saldo atual: " + caixaOrigemFim.Saldo.ToString("C2"));
                            return;
                        }
                    }
                    else if(Operacao == "6")
                    {
                        //diminuir
                        if(Caixa.Saldo < valor)
                        {
                            toast.ShowWarning(Caixa.Descricao + " não possui saldo suficiente. Saldo atual: " + Caixa.Saldo.ToString("C2"));
                            return;
                        }
                    }
                    else
                    {
                        // Any code other than "5" or "6" reaches the catch below and is shown as
                        // an error toast.
                        throw new InvalidOperationException("Algo deu errado.");
                    }

                   
                }

                // "5" maps to Aumentar; every other code that gets this far is "6" and maps to
                // Diminuir.
                var result = await contaManager.AjustarTrocoAsync(new AjusteTrocoRequest(valor, Caixa.Id, caixaId, Operacao == "5" ? TipoAjusteTroco.Aumentar : TipoAjusteTroco.Diminuir));
                if(!result.Succeeded)
                {
                    await toast.ShowWarning(result.Messages);
                    return;
                }

                toast.ShowSuccess("Troco ajustado com sucesso!");
                radzenDialog.Close(true);

            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Strips the input with Utilidades.SoNumerosDecimal and parses it into valor, showing the
        /// formatted result in a toast. When parsing fails, TryParse still sets valor to 0.
        /// </summary>
        private async Task PerformConvertion(ChangeEventArgs o)
        {
            if(o.Value is null)
            {
                await toast.ShowWarning("O valor não pode ser nulo.");
                return;
            }

            if (!decimal.TryParse(Utilidades.SoNumerosDecimal(o.Value.ToString()), out valor))
            {
                await toast.ShowWarning("não converteu: " + valorString);
                return;
            }
            else
            {
                await toast.ShowWarning(String.Format("{0:c}", valor));
            }
        }

        private async Task TesteRelatorio()
        {
            
        }

        /// <summary>
        /// False tells the caller that nothing was done.
        /// </summary>
        private async Task Cancelar()
        {
            radzenDialog.Close(false);
        }

        /// <summary>
        /// MudDialog, DialogContent and MudContainer are opened with OpenElement, so they render as
        /// HTML tags with those names rather than as components; only AuthorizeView is a component
        /// at this level.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "MudDialog");
            builder.OpenElement(1, "DialogContent");
            builder.OpenElement(2, "MudContainer");
            builder.AddAttribute(3, "Style", "max-height:90vh;overflow-y:auto;");
            builder.OpenComponent<AuthorizeView>(4);
            // The AuthorizeView content renders only for an authorised user, so the form and the
            // LoadingDialog capture depend on authorisation.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(user => conteudo =>
            {
                conteudo.OpenElement(6, "div");
                conteudo.AddAttribute(7, "class", "container-fluid");
                conteudo.OpenElement(8, "div");
                conteudo.AddAttribute(9, "class", "row");

                conteudo.OpenElement(10, "div");
                conteudo.AddAttribute(11, "class", "col-12 mb-3");
                conteudo.OpenElement(12, "ul");
                conteudo.AddAttribute(13, "class", "list-group");
                conteudo.OpenElement(14, "li");
                conteudo.AddAttribute(15, "class", "list-group-item");
                conteudo.AddContent(16, "Saldo atual em caixa: ");
                conteudo.OpenElement(17, "b");
                conteudo.AddContent(18, String.Format("{0:c2}", Caixa.Saldo));
                conteudo.CloseElement();
                conteudo.CloseElement();
                // Code "4" adds a summary: the amount moved is Saldo minus TrocoFixo and what
                // stays is TrocoFixo; with Saldo 350 and TrocoFixo 100 it shows 250 moved and 100
                // left.
                if (Operacao == "4")
                {
                    conteudo.OpenElement(19, "li");
                    conteudo.AddAttribute(20, "class", "list-group-item");
                    conteudo.AddContent(21, "Conta/caixa destino: ");
                    conteudo.OpenElement(22, "b");
                    conteudo.AddContent(23, Usuario?.CaixaDestinoFechamentoDescricao);
                    conteudo.CloseElement();
                    conteudo.CloseElement();

                    conteudo.OpenElement(25, "li");
                    conteudo.AddAttribute(26, "class", "list-group-item");
                    conteudo.AddContent(27, "Saldo a ser tranferido: ");
                    conteudo.OpenElement(28, "b");
                    conteudo.AddContent(29, String.Format("{0:c2}", Caixa.Saldo - Caixa.TrocoFixo));
                    conteudo.CloseElement();
                    conteudo.CloseElement();

                    conteudo.OpenElement(31, "li");
                    conteudo.AddAttribute(32, "class", "list-group-item");
                    conteudo.AddContent(33, "Saldo após fechamento (troco): ");
                    conteudo.OpenElement(34, "b");
                    conteudo.AddContent(35, String.Format("{0:c2}", Caixa.TrocoFixo));
                    conteudo.CloseElement();
                    conteudo.CloseElement();
                }
                conteudo.CloseElement();
                conteudo.CloseElement();

                // Every code except "4" gets the amount input; "4" gets the print checkbox.
                if (Operacao != "4")
                {
                    conteudo.OpenElement(36, "div");
                    conteudo.AddAttribute(37, "class", "col-12 mb-3");
                    conteudo.OpenElement(38, "label");
                    conteudo.AddAttribute(39, "class", "form-label");
                    if (Operacao == "5")
                        conteudo.AddContent(40, "Aumentar em R$:");
                    else if (Operacao == "6")
                        conteudo.AddContent(41, "Diminuir em R$:");
                    else
                        conteudo.AddContent(42, "Valor R$:");
                    // Value and ValueChanged together give two-way binding: the callback stores
                    // the new amount, and the EventCallback triggers a re-render.
                    conteudo.OpenComponent<CurrencyInput>(43);
                    conteudo.AddComponentParameter(44, "CssClass", "form-control");
                    conteudo.AddComponentParameter(45, "Value", valor);
                    conteudo.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { valor = v; }));
                    conteudo.CloseComponent();
                    conteudo.CloseElement();
                    conteudo.CloseElement();
                }
                else
                {
                    conteudo.OpenElement(47, "div");
                    conteudo.AddAttribute(48, "class", "col-12 mb-3");
                    // The Name "CheckBox1" matches the RadzenLabel's Component parameter below,
                    // which ties the label to this checkbox.
                    conteudo.OpenComponent<RadzenCheckBox<bool>>(49);
                    conteudo.AddComponentParameter(50, "Name", "CheckBox1");
                    conteudo.AddComponentParameter(51, "Value", imprimirRelatorioFechamento);
                    conteudo.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => { imprimirRelatorioFechamento = v; }));
                    conteudo.AddComponentParameter(53, "ValueExpression", (Expression<Func<bool>>)(() => imprimirRelatorioFechamento));
                    conteudo.CloseComponent();
                    conteudo.AddMarkupContent(54, " ");
                    conteudo.OpenComponent<RadzenLabel>(55);
                    conteudo.AddComponentParameter(56, "Text", "Imprimir Relatório de Fechamento");
                    conteudo.AddComponentParameter(57, "Component", "CheckBox1");
                    conteudo.AddComponentParameter(58, "Style", "margin-left: 8px; vertical-align: middle;");
                    conteudo.CloseComponent();
                    conteudo.CloseElement();
                }

                conteudo.OpenElement(59, "div");
                conteudo.AddAttribute(60, "class", "col-12 mb-3");
                conteudo.OpenElement(61, "label");
                conteudo.AddAttribute(62, "class", "form-label");
                // The explanation text and counterpart dropdown are rendered for every code except
                // "4".
                if (Operacao != "4")
                {
                    if (Operacao == "1" || Operacao == "3")
                        conteudo.AddContent(63, "O valor informado será debitado do caixa sendo fechado e será creditado no caixa escolhido:");
                    else if (Operacao == "2")
                        conteudo.AddContent(64, "O valor informado será debitado do caixa escolhido e será creditado no caixa sendo aberto:");
                    else if (Operacao == "5")
                        conteudo.AddContent(65, "O valor informado será debitado do caixa/conta escolhido abaixo, e será creditado no caixa " + Caixa.Descricao);
                    else if (Operacao == "6")
                        conteudo.AddContent(66, "O valor informado será debitado do " + Caixa.Descricao + ", e será creditado no caixa/conta escolhido abaixo:");

                    // Lists caixasRecebimento by Descricao with Id as the bound value, filtered by
                    // a case-insensitive contains search.
                    conteudo.OpenComponent<RadzenDropDown<int>>(67);
                    conteudo.AddComponentParameter(68, "Style", "width:100%;");
                    conteudo.AddComponentParameter(69, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                    conteudo.AddComponentParameter(70, "FilterOperator", StringFilterOperator.Contains);
                    conteudo.AddComponentParameter(71, "AllowFiltering", true);
                    // Until CarregarCaixas finishes, or if it fails, this Data is null.
                    conteudo.AddComponentParameter(72, "Data", caixasRecebimento);
                    conteudo.AddComponentParameter(73, "TextProperty", "Descricao");
                    conteudo.AddComponentParameter(74, "ValueProperty", "Id");
                    conteudo.AddComponentParameter(75, "AllowClear", true);
                    conteudo.AddComponentParameter(76, "Value", caixaId);
                    conteudo.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<int>(this, v => { caixaId = v; }));
                    conteudo.AddComponentParameter(78, "ValueExpression", (Expression<Func<int>>)(() => caixaId));
                    conteudo.CloseComponent();
                }
                conteudo.CloseElement();
                conteudo.CloseElement();

                conteudo.OpenElement(80, "div");
                conteudo.AddAttribute(81, "class", "col-12 mb-3");
                conteudo.OpenComponent<RadzenButton>(82);
                conteudo.AddComponentParameter(83, "ButtonStyle", ButtonStyle.Success);
                conteudo.AddComponentParameter(84, "Icon", "lock");
                conteudo.AddComponentParameter(85, "ButtonType", ButtonType.Button);
                conteudo.AddComponentParameter(86, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Salvar));
                conteudo.AddAttribute(87, "ChildContent", (RenderFragment)(botao =>
                {
                    botao.OpenComponent<RadzenIcon>(88);
                    botao.AddComponentParameter(89, "Icon", "lock");
                    botao.CloseComponent();
                    // The label follows the same codes as Salvar, and "1" and "4" share "Fechar
                    // Caixa".
                    if (Operacao == "1" || Operacao == "4")
                        botao.AddContent(90, "Fechar Caixa");
                    else if (Operacao == "2")
                        botao.AddContent(91, "Abrir Caixa");
                    else if (Operacao == "3")
                        botao.AddContent(92, "Sangrar Caixa");
                    else if (Operacao == "5")
                        botao.AddContent(93, "Aumentar Troco");
                    else if (Operacao == "6")
                        botao.AddContent(94, "Diminuir Troco");
                }));
                conteudo.CloseComponent();
                conteudo.AddMarkupContent(95, " ");
                conteudo.OpenComponent<RadzenButton>(96);
                conteudo.AddComponentParameter(97, "ButtonStyle", ButtonStyle.Danger);
                conteudo.AddComponentParameter(98, "ButtonType", ButtonType.Button);
                conteudo.AddComponentParameter(99, "Icon", "close");
                conteudo.AddComponentParameter(100, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Cancelar));
                conteudo.AddAttribute(101, "ChildContent", (RenderFragment)(botao =>
                {
                    botao.OpenComponent<RadzenIcon>(102);
                    botao.AddComponentParameter(103, "Icon", "close");
                    botao.CloseComponent();
                    botao.AddContent(104, " Cancelar");
                }));
                conteudo.CloseComponent();
                conteudo.CloseElement();

                conteudo.CloseElement();
                conteudo.CloseElement();

                // Rendered inside the authorised content so that the captured reference is
                // available to FecharCaixaUsuario.
                conteudo.OpenComponent<LoadingDialog>(106);
                conteudo.AddComponentReferenceCapture(107, referencia => loadingDialog = (LoadingDialog)referencia);
                conteudo.CloseComponent();
            }));
            // Closes AuthorizeView, then the three outer elements, in reverse order of opening.
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
