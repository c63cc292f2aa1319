/*
 * Backs a Razor page, run inside a Radzen dialog, for creating or editing an account of a given
 * type. On initialization it loads the bank list first and then either fetches the account by
 * ContaId or builds a new one from TipoNova. The two change actions open ManipularCaixaDialog with
 * the current account and replace Conta with the account the dialog returns. Salvar checks the
 * required fields, sends Conta to the account manager and closes the dialog with true on success,
 * while Sair closes it with false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.WebAssembly.Dialogs;

namespace ElleTra.WebAssembly.Pages.Contas;

public partial class ContaPage : ComponentBase
{
    private LoadingDialog loadingDialog;
    private ContaDto Conta { get; set; }
    private decimal saldo;
    private List<BancoDto> bancos;

    # region Manager Injection

    [Inject]
    public IContaManager contaManager { get; set; }

    [Inject]
    public IBancoManager bancoManager { get; set; }

    # endregion

    # region Parameters

    [Parameter]
    public int ContaId { get; set; }

    [Parameter]
    public TipoConta TipoNova { get; set; }

    #endregion


    /// <summary>
    /// The MaskAll JavaScript function is invoked only on the first render, when the input elements
    /// already exist in the DOM.
    /// </summary>
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            js.InvokeVoidAsync("MaskAll");
        }
        return base.OnAfterRenderAsync(firstRender);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Banks are awaited before the account data, so both loads run one after the other rather
        // than at the same time.
        await CarregarBancos();

        await CarregarDados();

    }

    private async Task CarregarDados()
    {
        // A ContaId greater than zero means an existing account is edited; zero or a negative
        // value builds a new record instead.
        if (ContaId > 0)
        {
            var ret = await contaManager.ObterAsync(ContaId);
            // If the lookup fails or returns no data, the warning is shown and Conta is left as it was.
            if (!ret.Succeeded || ret.Data is null)
            {
                await toast.ShowWarning(ret.Messages);
                return;
            }
            Conta = ret.Data;
            // saldo keeps its own copy of the balance as it was loaded.
            this.saldo = Conta.Saldo;
        }
        else
        {
            // New records start with Aberto false when the type is CaixaLocal; bank-account
            // records keep whatever ContaDto sets by default.
            Conta = new ContaDto { Tipo = TipoNova };
            if (TipoNova == TipoConta.CaixaLocal)
            {
                Conta.Aberto = false;
            }
        }

    }

    /// <summary>
    /// Manager failures are shown as a warning toast and exceptions as an error toast; in either
    /// case bancos keeps its previous value, which is null if no load has succeeded.
    /// </summary>
    private async Task CarregarBancos()
    {
        try
        {
            var bancosDb = await bancoManager.GetAllAsync();
            if (!bancosDb.Succeeded)
            {
                await toast.ShowWarning(bancosDb.Messages);
                return;
            }

            bancos = bancosDb.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// The dialog receives the current account as "Caixa" together with an operation code; if it
    /// closes without returning a ContaDto, Conta is left unchanged.
    /// </summary>
    private async Task AumentarTroco()
    {
        var parametros = new Dictionary<string, object>
        {
            {"Caixa", Conta },
            { "Operacao", "5" }
        };

        var option = UiConfigs.DialogOptions;

        var ret = (await radzenDialog.OpenAsync<ManipularCaixaDialog>($"Aumentar Troco do caixa: {Conta.Descricao}", parametros, option)) as ContaDto;
        if (ret is not null)
            Conta = ret;
    }

    /// <summary>
    /// Works like AumentarTroco, passing the other operation code.
    /// </summary>
    private async Task DiminuirTroco()
    {
        var parametros = new Dictionary<string, object>
        {
            {"Caixa", Conta },
            { "Operacao", "6" }
        };

        var option = UiConfigs.DialogOptions;

        var ret = (await radzenDialog.OpenAsync<ManipularCaixaDialog>($"Diminuir Troco do caixa: {Conta.Descricao}", parametros, option)) as ContaDto;
        if (ret is not null)
        {
            if (ret != null)
                Conta = ret;
        }
    }

    #region Events

    async Task Salvar()
    {
        try
        {
            if (string.IsNullOrEmpty(Conta.Descricao))
            {
                toast.ShowWarning("A descrição da conta deve ser informada.");
                return;
            }


            // A bank-type account needs Agencia, NumConta, ContaDv and a BancoId above zero; they
            // are checked in that order, and only the first missing field is reported before
            // returning.
            if (Conta.Tipo == TipoConta.Banco)
            {
                if (string.IsNullOrEmpty(Conta.Agencia))
                {
                    toast.ShowWarning("Em uma conta do tipo bancária você deve informar o campo Agência na guia 'Configurações Conta Bancária'.");
                    return;
                }
                if (string.IsNullOrEmpty(Conta.NumConta))
                {
                    toast.ShowWarning("Em uma conta do tipo bancária você deve informar o campo o Número da conta na guia 'Configurações Conta Bancária'.");
                    return;
                }
                if (string.IsNullOrEmpty(Conta.ContaDv))
                {
                    toast.ShowWarning("Em uma conta do tipo bancária você deve informar o campo Conta dígito verificador na guia 'Configurações Conta Bancária'.");
                    return;
                }
                if (Conta.BancoId == null || Conta.BancoId <= 0)
                {
                    toast.ShowWarning("Em uma conta do tipo bancária você deve informar o Banco na guia 'Configurações Conta Bancária'. Caso não encontre o seu banco, cadastre o Banco primeiro.");
                    return;
                }
            }
            else
            {
                // For any other type BancoId is cleared, so no bank link is sent with the save.
                Conta.BancoId = null;
            }

            var ret = await contaManager.SalvarAsync(Conta);
            if (!ret.Succeeded)
            {
                await toast.ShowWarning(ret.Messages);
                return;
            }
            await toast.ShowSuccess("Conta salvo com sucesso!");
            // Closing with true tells the code that opened this dialog that the account was saved;
            // Sair closes with false.
            radzenDialog.Close(true);

        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private async Task Sair() => radzenDialog.Close(false);
    #endregion Events
}
