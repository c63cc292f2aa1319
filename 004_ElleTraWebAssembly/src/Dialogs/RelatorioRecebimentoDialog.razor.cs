/*
 * Blazor dialog that loads the cash accounts when it opens and lets the user choose report
 * filters: a date mode, dates, origins, accounts, statuses and payment methods. On generate, it
 * packs the selected filters into a report request, passes the returned data to the JavaScript
 * SaveFile function as a PDF download, and shows a toast. Failures from either manager call are
 * shown as toasts rather than rethrown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Managers.Recebimentos;
using ElleTra.Infra.Client.Services.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Dialogs;
public partial class RelatorioRecebimentoDialog : ComponentBase
{
    [Inject]
    private IJSRuntime js { get; set; }

    [Inject]
    private DialogService radzenDialog { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private IToastNotification toast { get; set; }

    private LoadingDialog loadingDialog;

    [Inject]
    public IContaManager contaManager { get; set; }

    [Inject]
    public IRecebimentoManager recebimentoManager { get; set; }

    IEnumerable<RecebimentoDto>? recebimentos = null;
    IEnumerable<ContaDto>? caixas = null;


    IEnumerable<ContaDto>? caixasSelecionados = null;
    /// <summary>
    /// Each option list holds every value of its enum, so adding an enum member adds a choice
    /// without touching this dialog.
    /// </summary>
    IEnumerable<OrigemRecebimento> origens = Enum.GetValues<OrigemRecebimento>().Select(x => x).ToList();
    IEnumerable<OrigemRecebimento>? origensSelecionadas = null;
    IEnumerable<ModoPagamento> meiosPagamentos = Enum.GetValues<ModoPagamento>().Select(x => x).ToList();
    IEnumerable<ModoPagamento>? meiosPagamentosSelecoinados = null;
    IEnumerable<SituacaoRecebimento> situacoes = Enum.GetValues<SituacaoRecebimento>().Select(x => x).ToList();
    IEnumerable<SituacaoRecebimento>? situacoesSelecionadas = null;

    enum TipoData { Especifica, Periodo, Nenhum }
    TipoData tipoData = TipoData.Especifica;

    /// <summary>
    /// Both dates go into the request whatever tipoData holds.
    /// </summary>
    DateOnly? data1 = null;
    DateOnly? data2 = null;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await CarregarCaixas();
    }

    async Task CarregarCaixas()
    {
        try
        {
            var response = await contaManager.ObterTodosCaixasAsync();
            // On failure caixas stays null and the warning carries the server messages.
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }

            caixas = response.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowWarning(ex.Message);
        }
    }

    async Task ObterDados()
    {
    }

    async Task Gerar()
    {
        try
        {
            // Selections the user never touched are still null here and are passed to the request
            // as null.
            var request = new RelatorioRecebimentosRequest(data1, data2, origensSelecionadas, caixasSelecionados, situacoesSelecionadas, meiosPagamentosSelecoinados);

            var response = await recebimentoManager.GerarRelatorioRecebimentosAsync(request);
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }

            // The timestamp follows the prefix directly, with no separator:
            // day-month-two-digit-year, an underscore, then hour-minute.
            var nome = $"relatorio_recebimentos{DateTime.Now.ToString("dd-MM-yy_HH-mm")}.pdf";
            await js.InvokeVoidAsync("SaveFile", response.Data, nome);
            await toast.ShowSuccess("Relatório gerado com sucesso! Verifique em 'Downloads' no seu navegador.");
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Exceptions get an error toast, whereas a failed response above only gets a warning.
            await toast.ShowError(ex.Message);
        }
    }
}
