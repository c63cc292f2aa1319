/*
 * Runs a three-step dialog that issues one invoice for one of a client's installations. On start
 * it loads the client's installations. Choosing one, or receiving InstalacaoId, fetches that
 * installation's contract and client, and only an active contract is kept. The integer step drives
 * the flow: the Radzen steps control shows the matching panel, Voltar and Avancar move between
 * steps, and BuildRenderTree relabels and enables the buttons from it. On the last step Avancar
 * sends the reference period, due date, the contract's billing portfolio and the typed energy
 * amounts as one prospect, and closes the dialog when no problems come back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.Contratos;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Dialogs
{
    /// <summary>
    /// ClienteId decides whose installations are listed, and an optional InstalacaoId skips the
    /// selection step. The markup is built by hand in BuildRenderTree with literal sequence
    /// numbers. Blazor's diffing uses these numbers to match frames between renders, so each one
    /// must stay a constant tied to its place in the code.
    /// </summary>
    public class EmitirFaturaInstalacaoDialog : ComponentBase
    {
        [Inject] private IJSRuntime js { get; set; }

        private enum ModoCobranca
        {
            ValorFixo = 1,
            Consumo = 2
        }


        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Parameter] public int ClienteId { get; set; }
        [Parameter] public int? InstalacaoId { get; set; }
        [Inject] private IToastNotification toast { get; set; }

     
        private ModoCobranca ModoCobrancaSelecionado = ModoCobranca.ValorFixo;


        /// <summary>
        /// Null until CarregarInstalacoes succeeds. While it is null, the selection panel shows a
        /// loading indicator instead of cards.
        /// </summary>
        private List<InstalacaoDto> Instalacoes;

        /// <summary>
        /// The installation chosen on step 0. CarregarContrato reads its NumeroInstalacao, so this
        /// must be set before that call.
        /// </summary>
        private InstalacaoDto InstalacaoSelecionada;
        /// <summary>
        /// Contrato and ClienteDto both come from the same lookup in CarregarContrato. The data
        /// panel waits until both are non-null, and the summary and Avancar read Contrato's fields
        /// directly.
        /// </summary>
        private ContratoDto Contrato;
        private int? CarteiraSelecionada;
        private ClienteDto ClienteDto;

        /// <summary>
        /// Wizard position: 0 selects the installation, 1 edits the invoice data, 2 shows the
        /// summary and issues the invoice. It is bound to the steps control's SelectedIndex and
        /// reset to 0 whenever the contract lookup is rejected or throws.
        /// </summary>
        private int step;

        /// <summary>
        /// The reference year and month default to the current date. The dropdowns offer months 1
        /// to 12 and the current year plus the next four.
        /// </summary>
        private int anoRef = DateTime.Today.Year;
        private int mesRef = DateTime.Today.Month;
        /// <summary>
        /// The due date defaults to seven days from today, and the date picker offers nothing
        /// earlier than today.
        /// </summary>
        private DateOnly dataVencimento = DateOnly.FromDateTime(DateTime.Today.AddDays(7));
        private decimal valor;
        /// <summary>
        /// Consumed and compensated energy in kWh, as typed on step 1. Both are sent as Consumo and
        /// Injetado. compensado is also the base of the invoice amount.
        /// </summary>
        private decimal consumo;
        private decimal compensado;

        private List<CarteiraCobrancaDto> CarteirasCobranca;


        [Inject] public IContratoManager contratoManager { get; set; }
        [Inject] public ITituloManager tituloManager { get; set; }
        [Inject] public IClienteManager clienteManager { get; set; }
        /// <summary>
        /// Assigned through a component reference capture when BuildRenderTree output is rendered,
        /// so it is null before the first render. Avancar uses it to show progress while the
        /// invoice is generated.
        /// </summary>
        private LoadingDialog loadingDialog;

        /// <summary>
        /// Called from an installation card's button. Contrato and ClienteDto are cleared first, so
        /// a failed lookup cannot leave the previous installation's contract in place. step
        /// advances only when CarregarContrato stored a contract. On a rejection, CarregarContrato
        /// has already set step to 0.
        /// </summary>
        private async Task SelecionarInstalacao(InstalacaoDto instalacao)
        {
            InstalacaoSelecionada = instalacao;
            Contrato = null;
            ClienteDto = null;
            await CarregarContrato();
            if (Contrato != null)
                step++;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Blazor awaits this before it calls OnParametersSetAsync for the first time, so the
            // InstalacaoId lookup there runs against the loaded list.
            await CarregarInstalacoes();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            if (InstalacaoId.HasValue)
            {
                // FirstOrDefault yields null when no installation in the list has that Id. This
                // path sets the selection and the step and then calls CarregarContrato.
                InstalacaoSelecionada = Instalacoes.FirstOrDefault(i => i.Id == InstalacaoId);
                // Jumps straight to the data step. CarregarContrato sets step back to 0 when the
                // contract is missing or inactive, or when the lookup fails. Because this runs on
                // every parameter set, a parent re-render with the same InstalacaoId reloads the
                // contract and returns to step 1.
                step = 1;
                await CarregarContrato();
            }
        }

        private async Task CarregarInstalacoes()
        {
            try
            {
                // A failed result warns and closes the dialog, leaving Instalacoes null. An
                // exception only shows the error, so the dialog stays open and the selection panel
                // keeps its loading indicator.
                var result = await clienteManager.GetInstalacoesPorClienteId(ClienteId);
                if(!result.Succeeded)
                {
                    await toast.ShowWarning(result.Messages);
                    radzenDialog.Close();
                    return;
                }
                Instalacoes = result.Data;
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        private async Task CarregarContrato()
        {
            try
            {
                // Returns the contract together with its client for the installation number. Each
                // rejection below follows the same order: close the dialog, reset step to 0, warn,
                // then request a render through InvokeAsync(StateHasChanged).
                var result = await contratoManager.ObterContratoInstalacaoQuery(InstalacaoSelecionada.NumeroInstalacao);
                if (!result.Succeeded)
                {
                    radzenDialog.Close();
                    step = 0;
                    await toast.ShowWarning(result.Messages);
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                if (result.Data == null)
                {
                    radzenDialog.Close();
                    step = 0;
                    await toast.ShowWarning("Não foi possível encontrar um contrato para a instalação selecionada");
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                // Only an active contract can be invoiced. Any other EstadoContrato value ends the
                // flow here.
                if (result.Data.Contrato.Status != EstadoContrato.Ativo)
                {
                    radzenDialog.Close();
                    step = 0;
                    await toast.ShowWarning("O contrato não está ativo");
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                // Both fields are set only after every check has passed, so a stored Contrato has
                // passed the active-status check.
                ClienteDto = result.Data.Cliente;
                Contrato = result.Data.Contrato;
            }
            catch (Exception ex)
            {
                // Unlike the rejections above, an exception leaves the dialog open and returns it
                // to the selection step.
                step = 0;
                await toast.ShowError(ex.Message);
                await InvokeAsync(StateHasChanged);
            }

        }

        /// <summary>
        /// On the first step the button reads Cancelar and closes the dialog without a result. On
        /// later steps it moves back one step and keeps every typed value, because nothing is
        /// cleared.
        /// </summary>
        private void Voltar()
        {
            if (step == 0)
            {
                radzenDialog.Close();
                return;
            }
            step--;
        }

        /// <summary>
        /// Steps 0 and 1 only advance, and step 2 submits. The button's Disabled rule keeps the
        /// user on step 0 until an installation is chosen.
        /// </summary>
        private async Task Avancar()
        {
            if (step == 2)
            {
                // Opened before the try, so the finally closes it on every exit: success, early
                // return on a warning, or exception.
                loadingDialog.Open("Gerando fatura...");

                try
                {

                    // Builds one prospect containing a single item for the selected installation.
                    // The billing portfolio comes from the contract, and the energy values are the
                    // ones typed by the user. CriacaoLocal and the Manual mode are sent as
                    // constants.
                    var cobrancas = new ProspectoCobrancaDto()
                    {
                        AnoRef = anoRef,
                        MesRef = mesRef,
                        Vencimento = dataVencimento,
                        CarteiraCobrancaId = Contrato.CarteiraCobrancaId,
                        DadosFaturar = new()
                        {
                            new ItemPropectoCobrancaDto()
                            {
                                NumeroInstalacao = InstalacaoSelecionada.NumeroInstalacao,
                                Consumo = consumo,
                                Injetado = compensado,
                                CriacaoLocal = true,
                                Modo = Domain.Enums.ModoDadoGeracao.Manual

                            }

                        }
                    };

                    // A failed call, or a non-empty Problemas list, shows each message and returns
                    // without closing the dialog. The user stays on the summary and can go back to
                    // change the data. The finally still closes the loading overlay.
                    var result = await tituloManager.GerarFaturamentoPorProspectoAsync(cobrancas);
                    if (!result.Succeeded)
                    {
                        await toast.ShowWarning(result.Messages);
                        return;
                    }

                    if (result.Data.Problemas.Count > 0)
                    {
                        foreach (var problema in result.Data.Problemas)
                        {
                            await toast.ShowWarning(problema);
                        }

                        return;
                    }

                    // Only this fully successful path closes the dialog.
                    await toast.ShowSuccess("Fatura emitida com sucesso");

                    radzenDialog.Close();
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
            else
            {
                step++;
            }
        }

        /// <summary>
        /// On step 0 this reports true while no installation is selected. BuildRenderTree reads the
        /// property only together with step == 0 when it disables the forward button.
        /// </summary>
        private bool BloquearAvancar
        {
            get
            {
                if (step == 0)
                {

                    if (InstalacaoSelecionada == null)
                    {
                        return true;
                    }
                }
                if (step == 1)
                {

                    if (valor == 0)
                    {
                        return true;
                    }
                }
                if (step == 1)
                {

                    if (consumo == 0)
                    {
                        return true;
                    }
                }
                if (step == 1)
                {

                    if (compensado == 0)
                    {
                        return true;
                    }
                }
                if (step == 1)
                {

                    if (!CarteiraSelecionada.HasValue)
                    {
                        return true;
                    }
                }



                return false;
            }
        }

        /// <summary>
        /// Label/value pairs listed by the summary step. The amount is compensado × ValorKwh minus
        /// Desconto percent of that product. For example, 100 kWh at ValorKwh 0.80 gives 80.00, and
        /// a Desconto of 10 removes 8.00, shown as 72.00 in the current culture's currency format.
        /// Consumo does not enter the amount. ClienteDto and Contrato are read without null checks,
        /// so the property must be evaluated only after a contract has been loaded.
        /// </summary>
        public List<(string Label, string Value)> DataResumo
        {
            get
            {
                return new List<(string Label, string Value)>
        {
            ("Cliente", ClienteDto.Nome),
            ("Instalação", InstalacaoSelecionada?.NumeroInstalacao),
            ("Vencimento", dataVencimento.ToShortDateString()),
            ("Valor", (compensado * Contrato.ValorKwh - (Contrato.Desconto / 100.0m * (compensado * Contrato.ValorKwh))).ToString("c2")),
            ("Consumo", $"{consumo} KWh"),
            ("Compensado", $"{compensado} KWh"),
        };
            }
        }

        /// <summary>
        /// Lays out a vertical stack with the back and forward buttons above the steps control.
        /// After it comes a LoadingDialog outside the stack, whose instance is captured into
        /// loadingDialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "Gap", "2rem");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenStack>(3);
                content.AddAttribute(4, "Orientation", Orientation.Horizontal);
                content.AddAttribute(5, "Gap", "1rem");
                content.AddAttribute(6, "ChildContent", (RenderFragment)(botoes =>
                {
                    botoes.OpenComponent<RadzenButton>(7);
                    // The same button cancels on step 0 and goes back otherwise, matching what
                    // Voltar does.
                    botoes.AddAttribute(8, "Text", step == 0 ? "Cancelar" : "Voltar");
                    botoes.AddAttribute(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Voltar));
                    botoes.CloseComponent();

                    botoes.OpenComponent<RadzenButton>(11);
                    // On step 2 the forward button becomes the submit action.
                    botoes.AddAttribute(12, "Text", step < 2 ? "Avançar" : "Emitir Fatura");
                    botoes.AddAttribute(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Avancar));
                    // Disabled on step 0 without a selection, and on step 1 while the contract or
                    // client is missing. On step 2 nothing here disables it.
                    botoes.AddAttribute(14, "Disabled", (step == 0 && BloquearAvancar) || (step == 1 && (Contrato == null || ClienteDto == null)));
                    botoes.CloseComponent();
                }));
                content.CloseComponent();

                content.OpenComponent<RadzenSteps>(15);
                // The built-in step buttons and clickable step headers are turned off. step
                // therefore changes only through this component's own handlers and the parameter
                // and lookup code. SelectedIndexChanged still writes back any index the control
                // reports.
                content.AddAttribute(16, "ShowStepsButtons", false);
                content.AddAttribute(17, "AllowStepSelect", false);
                content.AddAttribute(18, "SelectedIndex", step);
                content.AddAttribute(19, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, value => { step = value; }));
                content.AddAttribute(20, "Steps", (RenderFragment)RenderPassos);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<LoadingDialog>(220);
            // The captured reference is the LoadingDialog rendered here, which Avancar opens and
            // closes around the invoice request.
            builder.AddComponentReferenceCapture(221, value => loadingDialog = (LoadingDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// The order of these three items defines the step indices: 0 for selection, 1 for invoice
        /// data, 2 for the summary.
        /// </summary>
        private void RenderPassos(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStepsItem>(21);
            builder.AddAttribute(22, "Text", "Selecione a Instalação");
            builder.AddAttribute(23, "ChildContent", (RenderFragment)RenderSelecaoInstalacao);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStepsItem>(57);
            builder.AddAttribute(58, "Text", "Dados da fautra");
            builder.AddAttribute(59, "ChildContent", (RenderFragment)RenderDadosFatura);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStepsItem>(198);
            builder.AddAttribute(199, "Text", "Resumo da Fatura");
            builder.AddAttribute(200, "ChildContent", (RenderFragment)RenderResumo);
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows one card per installation, each with an Emitir Fatura button that selects it.
        /// </summary>
        private void RenderSelecaoInstalacao(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(24);
            builder.AddAttribute(25, "JustifyContent", JustifyContent.Center);
            builder.AddAttribute(26, "RowGap", "2rem");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(row =>
            {
                // Null means the list has not been loaded, so a loading indicator replaces the
                // cards.
                if (Instalacoes == null)
                {
                    row.OpenComponent<LoadingDialog>(28);
                    row.AddAttribute(29, "Texto", "Caregando instalações...");
                    row.AddAttribute(30, "IsLoading", true);
                    row.CloseComponent();
                    return;
                }

                // The loop reuses the same sequence numbers for each item, as Blazor allows inside
                // loops. foreach gives a fresh i on each iteration, so each button's lambda
                // captures its own installation.
                foreach (var i in Instalacoes)
                {
                    row.OpenComponent<RadzenColumn>(31);
                    // On Radzen's 12-column grid this is full width on small screens, three per
                    // row at medium (12 / 4) and four per row at large (12 / 3).
                    row.AddAttribute(32, "SizeSM", (int?)12);
                    row.AddAttribute(33, "SizeMD", (int?)4);
                    row.AddAttribute(34, "SizeLG", (int?)3);
                    row.AddAttribute(35, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenCard>(36);
                        column.AddAttribute(37, "Style", "min-width: 10rem;");
                        column.AddAttribute(38, "class", "py-2 px-2");
                        column.AddAttribute(39, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<RadzenStack>(40);
                            card.AddAttribute(41, "Gap", "1rem");
                            card.AddAttribute(42, "ChildContent", (RenderFragment)(stack =>
                            {
                                stack.OpenComponent<RadzenText>(43);
                                stack.AddAttribute(44, "Text", i.NumeroInstalacao);
                                stack.AddAttribute(45, "TextStyle", TextStyle.DisplayH5);
                                stack.AddAttribute(46, "TextAlign", TextAlign.Center);
                                stack.AddAttribute(47, "class", "rz-background-color-secondary");
                                stack.CloseComponent();

                                stack.OpenComponent<RadzenStack>(49);
                                stack.AddAttribute(50, "Orientation", Orientation.Horizontal);
                                stack.AddAttribute(51, "JustifyContent", JustifyContent.SpaceBetween);
                                stack.CloseComponent();
                            }));
                            card.CloseComponent();

                            card.OpenComponent<RadzenButton>(53);
                            card.AddAttribute(54, "Text", "Emitir Fatura");
                            card.AddAttribute(55, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelecionarInstalacao(i)));
                            card.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows a loading indicator until both contract and client exist. The guard matters
        /// because RenderCamposValores dereferences Contrato.
        /// </summary>
        private void RenderDadosFatura(RenderTreeBuilder builder)
        {
            if (Contrato == null || ClienteDto == null)
            {
                builder.OpenComponent<LoadingDialog>(60);
                builder.AddAttribute(61, "Texto", "Carregando dados...");
                builder.AddAttribute(62, "IsLoading", true);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<RadzenRow>(63);
            builder.AddAttribute(64, "RowGap", "2rem");
            builder.AddAttribute(65, "JustifyContent", JustifyContent.Center);
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(67);
                row.AddAttribute(68, "SizeSM", (int?)12);
                row.AddAttribute(69, "SizeMD", (int?)6);
                row.AddAttribute(70, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenStack>(71);
                    column.AddAttribute(72, "Gap", "2rem");
                    column.AddAttribute(73, "ChildContent", (RenderFragment)(stack =>
                    {
                        // Stacks the reference period and due date, then the energy amounts, then
                        // the contract price fields, in that order.
                        RenderCamposReferencia(stack);
                        RenderCamposEnergia(stack);
                        RenderCamposValores(stack);
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(188);
                row.AddAttribute(189, "SizeSM", (int?)12);
                row.AddAttribute(190, "SizeMD", (int?)6);
                row.AddAttribute(191, "SizeLG", (int?)3);
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(193);
                row.AddAttribute(194, "SizeSM", (int?)12);
                row.AddAttribute(195, "SizeMD", (int?)6);
                row.AddAttribute(196, "SizeLG", (int?)3);
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCamposReferencia(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(74);
            builder.AddAttribute(75, "Gap", "2rem");
            builder.AddAttribute(76, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(77, "AlignItems", AlignItems.Center);
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenFormField>(79);
                stack.AddAttribute(80, "Text", "Mês Referencia");
                stack.AddAttribute(81, "ChildContent", (RenderFragment)(field =>
                {
                    // Month values are 1 to 12 and go straight into mesRef through ValueChanged.
                    field.OpenComponent<RadzenDropDown<int>>(82);
                    field.AddAttribute(83, "Data", Enumerable.Range(1, 12));
                    field.AddAttribute(84, "Value", mesRef);
                    field.AddAttribute(85, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { mesRef = value; }));
                    field.AddAttribute(86, "ValueExpression", (Expression<Func<int>>)(() => mesRef));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenFormField>(88);
                stack.AddAttribute(89, "Text", "Ano Referencia");
                stack.AddAttribute(90, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenDropDown<int>>(91);
                    // Offers the current year and the four after it; for a year Y the choices are
                    // Y through Y+4, so no past year can be picked.
                    field.AddAttribute(92, "Data", Enumerable.Range(DateTime.Today.Year, 5));
                    field.AddAttribute(93, "Value", anoRef);
                    field.AddAttribute(94, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { anoRef = value; }));
                    field.AddAttribute(95, "ValueExpression", (Expression<Func<int>>)(() => anoRef));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenFormField>(97);
                stack.AddAttribute(98, "Text", "Vencimento da Fatura");
                stack.AddAttribute(99, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenDatePicker<DateOnly>>(100);
                    field.AddAttribute(101, "ShowTime", false);
                    // Min is passed as DateTime? while the picker holds a DateOnly. Today is the
                    // earliest selectable day.
                    field.AddAttribute(102, "Min", (DateTime?)DateTime.Today);
                    field.AddAttribute(103, "Value", dataVencimento);
                    field.AddAttribute(104, "ValueChanged", EventCallback.Factory.Create<DateOnly>(this, value => { dataVencimento = value; }));
                    field.AddAttribute(105, "ValueExpression", (Expression<Func<DateOnly>>)(() => dataVencimento));
                    field.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCamposEnergia(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(107);
            builder.AddAttribute(108, "Gap", "2rem");
            builder.AddAttribute(109, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(110, "AlignItems", AlignItems.Center);
            builder.AddAttribute(111, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenFormField>(112);
                stack.AddAttribute(113, "Text", "Consumo");
                stack.AddAttribute(114, "ChildContent", (RenderFragment)(field =>
                {
                    // Plain numeric entry without a spinner. ValueChanged stores the typed amount
                    // in consumo.
                    field.OpenComponent<RadzenNumeric<decimal>>(115);
                    field.AddAttribute(116, "ShowUpDown", false);
                    field.AddAttribute(117, "Value", consumo);
                    field.AddAttribute(118, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { consumo = value; }));
                    field.AddAttribute(119, "ValueExpression", (Expression<Func<decimal>>)(() => consumo));
                    field.CloseComponent();
                }));
                // These End and Helper attributes belong to the open RadzenFormField, since stack
                // here is only the builder. They add a kWh badge and a message that shows while
                // consumo is not above zero.
                stack.AddAttribute(120, "End", (RenderFragment)(end =>
                {
                    end.OpenComponent<RadzenBadge>(121);
                    end.AddAttribute(122, "Text", "KWh");
                    end.CloseComponent();
                }));
                stack.AddAttribute(123, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenCustomValidator>(124);
                    helper.AddAttribute(125, "Text", "Valor do consumo deve ser maior que zero");
                    // The validator reads the field's current value, so zero and negative amounts
                    // fail.
                    helper.AddAttribute(126, "Validator", new Func<bool>(() => consumo > 0));
                    helper.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenFormField>(128);
                stack.AddAttribute(129, "Text", "Energia Compensada");
                stack.AddAttribute(130, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenNumeric<decimal>>(131);
                    field.AddAttribute(132, "ShowUpDown", false);
                    field.AddAttribute(133, "Value", compensado);
                    field.AddAttribute(134, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { compensado = value; }));
                    field.AddAttribute(135, "ValueExpression", (Expression<Func<decimal>>)(() => compensado));
                    field.CloseComponent();
                }));
                stack.AddAttribute(136, "End", (RenderFragment)(end =>
                {
                    end.OpenComponent<RadzenBadge>(137);
                    end.AddAttribute(138, "Text", "KWh");
                    end.CloseComponent();
                }));
                stack.AddAttribute(139, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenCustomValidator>(140);
                    helper.AddAttribute(141, "Text", "Quantidade de energia compensada deve ser maior que zero");
                    // The same rule applies to compensated energy, the quantity the invoice amount
                    // is computed from.
                    helper.AddAttribute(142, "Validator", new Func<bool>(() => compensado > 0));
                    helper.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCamposValores(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(144);
            builder.AddAttribute(145, "Gap", "2rem");
            builder.AddAttribute(146, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(147, "AlignItems", AlignItems.Center);
            builder.AddAttribute(148, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenFormField>(149);
                stack.AddAttribute(150, "Text", "Valor KWh");
                stack.AddAttribute(151, "Start", (RenderFragment)(start => start.AddContent(152, "R$")));
                stack.AddAttribute(153, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenNumeric<decimal>>(154);
                    field.AddAttribute(155, "ShowUpDown", false);
                    // Rate and discount come from the loaded contract and are shown read-only.
                    // Their ValueChanged handlers write straight into Contrato, which both the
                    // amount formula and the summary read.
                    field.AddAttribute(156, "ReadOnly", true);
                    field.AddAttribute(157, "Value", Contrato.ValorKwh);
                    field.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { Contrato.ValorKwh = value; }));
                    field.AddAttribute(159, "ValueExpression", (Expression<Func<decimal>>)(() => Contrato.ValorKwh));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenFormField>(161);
                stack.AddAttribute(162, "Text", "Desconto %");
                stack.AddAttribute(163, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenNumeric<decimal>>(164);
                    field.AddAttribute(165, "ShowUpDown", false);
                    field.AddAttribute(166, "ReadOnly", true);
                    field.AddAttribute(167, "Value", Contrato.Desconto);
                    field.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { Contrato.Desconto = value; }));
                    field.AddAttribute(169, "ValueExpression", (Expression<Func<decimal>>)(() => Contrato.Desconto));
                    field.CloseComponent();
                }));
                stack.AddAttribute(170, "End", (RenderFragment)(end => end.AddContent(171, "%")));
                stack.CloseComponent();

                stack.OpenComponent<RadzenFormField>(173);
                stack.AddAttribute(174, "Text", "Valor da Fatura");
                stack.AddAttribute(175, "Start", (RenderFragment)(start => start.AddContent(176, "R$")));
                stack.AddAttribute(177, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenNumeric<decimal>>(178);
                    field.AddAttribute(179, "ReadOnly", true);
                    field.AddAttribute(180, "ShowUpDown", false);
                    field.AddAttribute(181, "Format", "n2");
                    // Uses the same formula as the summary's Valor, recomputed on each render. For
                    // example, compensado 50 at ValorKwh 1.20 with Desconto 25 gives 60.00 − 15.00
                    // = 45.00, shown with format n2.
                    field.AddAttribute(182, "Value", compensado * Contrato.ValorKwh - Contrato.Desconto / 100.0m * (compensado * Contrato.ValorKwh));
                    field.CloseComponent();
                }));
                stack.AddAttribute(183, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenCustomValidator>(184);
                    helper.AddAttribute(185, "Text", "Valor da fatura deve ser maior que zero");
                    helper.AddAttribute(186, "Validator", new Func<bool>(() => valor > 0));
                    helper.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders each DataResumo pair as a bold label with a colon, then a space and the value.
        /// DataResumo is rebuilt on each render, so edits made on step 1 appear when the user
        /// returns here.
        /// </summary>
        private void RenderResumo(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenText>(201);
            builder.AddAttribute(202, "Text", "Confira os dados da fatura");
            builder.AddAttribute(203, "TextStyle", TextStyle.DisplayH4);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(205);
            builder.AddAttribute(206, "Gap", "1rem");
            builder.AddAttribute(207, "ChildContent", (RenderFragment)(stack =>
            {
                // Each pair gets its own horizontal stack. The inner lambda captures d, which is a
                // fresh variable on each iteration.
                foreach (var d in DataResumo)
                {
                    stack.OpenComponent<RadzenStack>(208);
                    stack.AddAttribute(209, "Orientation", Orientation.Horizontal);
                    stack.AddAttribute(210, "Gap", "2rem");
                    stack.AddAttribute(211, "ChildContent", (RenderFragment)(linha =>
                    {
                        linha.OpenComponent<RadzenText>(212);
                        linha.AddAttribute(213, "ChildContent", (RenderFragment)(texto =>
                        {
                            texto.OpenElement(214, "b");
                            texto.AddContent(215, d.Label);
                            texto.AddContent(216, ":");
                            texto.CloseElement();
                            texto.AddContent(217, " ");
                            texto.AddContent(218, d.Value);
                        }));
                        linha.CloseComponent();
                    }));
                    stack.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

}
