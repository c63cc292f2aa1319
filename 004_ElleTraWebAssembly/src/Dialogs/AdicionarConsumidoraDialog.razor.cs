/*
 * Lets the user attach a consumer installation to a generating plant and set its share, then
 * closes the Radzen dialog and hands the edited ConsumidoraGeradora back to the caller. On start
 * it loads the plant and then the installation list. Quota and target compensation are kept in
 * step through two conversion functions based on the plant's GeracaoOferecia. The installation
 * list is filtered by number after a 500 ms typing pause.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Features;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs;
public partial class AdicionarConsumidoraDialog
{
    #region Services

    [Inject] IJSRuntime js { get; set; }
    [Inject] DialogService radzenDialog { get; set; }
    [Inject] NavigationManager Navigation { get; set; }
    [Inject] IToastNotification toast { get; set; }

    [Inject] public IInstalacaoManager instalacaoManager { get; set; }

    #endregion

    #region Properties

    private TextStyle estiloLabel = TextStyle.Caption;
    private TextStyle estiloValor = TextStyle.Subtitle2;

    private string filtro = String.Empty;

    /// <summary>
    /// Set once both loads finish, even when one failed, because their exceptions are caught.
    /// </summary>
    private bool loaded;
    private int CompensacaoAlvo;
    /// <summary>
    /// Debounce timer for the filter; null when no filter run is pending.
    /// </summary>
    private System.Timers.Timer timer;
    private RadzenNumeric<int> txtCompensacao;
    private RadzenNumeric<decimal> txtQuota;

    private UsinaDto Usina { get; set; }

    /// <summary>
    /// Serves as both input and result: GeradoraId and ConsumidoraId are read, Quota and the
    /// display fields are written, and the same object is passed to Close.
    /// </summary>
    [Parameter]
    public ConsumidoraGeradoraDto ConsumidoraGeradora { get; set; }

    public IEnumerable<InstalacaoDto> Instalacoes { get; set; }
    public IEnumerable<InstalacaoDto> InstalacoesFiltradas { get; set; }
    public InstalacaoDto InstalacaoSelecionada { get; set; }

    #endregion

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Integer percent of the plant's offered generation, truncated; with no plant the divisor is
    /// 1. Example: target 500 with GeracaoOferecia 2000 gives 50000 / 2000 = 25.
    /// </summary>
    private Func<UsinaDto, int,int> GetQuotaByCompAlvo = (UsinaDto? usina, int compAlvo) =>
    {
        return (compAlvo * 100) / (usina?.GeracaoOferecia ?? 1);
    };

    /// <summary>
    /// Inverse of GetQuotaByCompAlvo, also truncated: 2000 * 25 / 100 = 500.
    /// </summary>
    private Func<UsinaDto, int, int> GetAlvoByQuota = (UsinaDto? usina, int q) =>
    {
        return (usina?.GeracaoOferecia ?? 1) * q / 100;
    };

    /// <summary>
    /// Each keystroke drops the pending timer and starts a new one, so filtering runs only after
    /// 500 ms without input.
    /// </summary>
    private void OnInput(ChangeEventArgs args)
    {
        timer?.Dispose();
        timer = new System.Timers.Timer(500);
        timer.Elapsed += Timer_Elapsed;
        timer.Start();
    }

    private void SelectChanged(Object args)
    {
        // The argument is ignored; the selection comes from the bound ConsumidoraId.
        InstalacaoSelecionada = Instalacoes.FirstOrDefault(x => x.Id == ConsumidoraGeradora.ConsumidoraId);
        if (InstalacaoSelecionada != null)
        {
            if (InstalacaoSelecionada.MediaConsumo != null)
            {
                // Example: MediaConsumo 600 gives target 500, which is quota 25 on a plant
                // offering 2000.
                CompensacaoAlvo = InstalacaoSelecionada.MediaConsumo.Value - 100;
                ConsumidoraGeradora.Quota = this.GetQuotaByCompAlvo(this.Usina,CompensacaoAlvo);
                StateHasChanged();
                txtQuota?.FocusAsync();
            }
            else
            {
                CompensacaoAlvo = 0;
                StateHasChanged();
                txtCompensacao?.FocusAsync();
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The plant must load first, because CarregarConsumidoras calls QuotaChanged, and that
        // conversion reads Usina.
        await CarregarUsina();
        await CarregarConsumidoras();
        loaded = true;
    }

    private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        if (String.IsNullOrEmpty(filtro))
        {
            InstalacoesFiltradas = Instalacoes;
        }
        else
        {
            // Case-sensitive substring match on the installation number; an empty filter restores
            // the full list.
            InstalacoesFiltradas = Instalacoes.Where(x => x.NumeroInstalacao.Contains(filtro)).ToList();
        }
        // Disposing here makes the timer fire only once, even though it would otherwise repeat.
        timer.Dispose();
        timer = null;
        StateHasChanged();
    }

    private async Task CarregarUsina()
    {
        try
        {
            var result = await instalacaoManager.ObterUsinaPorIdAsync(new(ConsumidoraGeradora.GeradoraId));
            if (result.Succeeded)
            {
                this.Usina = result.Data;
            }
            else
            {
                await toast.ShowWarning(result.Messages);
                // Closing with false tells the caller that loading failed, unlike null for cancel.
                radzenDialog.Close(false);
            }
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private async Task CarregarConsumidoras()
    {
        try
        {
            var result = await instalacaoManager.ObterPaginadosAsync(new BasePagedQuery());
            if (result.Succeeded)
            {
                this.Instalacoes = result.Data.Itens;
                this.InstalacoesFiltradas = this.Instalacoes;
                // A consumer already plugged in (the edit path) shows its own quota and target.
                InstalacaoSelecionada = Instalacoes.FirstOrDefault(x => x.Id == ConsumidoraGeradora.ConsumidoraId);
                if (InstalacaoSelecionada != null)
                    QuotaChanged(ConsumidoraGeradora.Quota);
            }
            else
            {
                await toast.ShowWarning(result.Messages);
                radzenDialog.Close(false);
            }
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private void CompensacaoAlvoChanged(int valor)
    {
        ConsumidoraGeradora.Quota = this.GetQuotaByCompAlvo(this.Usina, valor);
    }

    private void QuotaChanged(decimal valor)
    {
        // Convert.ToInt32 rounds the decimal to the nearest integer, with ties going to the even
        // value (12.5 becomes 12), before converting.
        CompensacaoAlvo = this.GetAlvoByQuota(this.Usina, Convert.ToInt32(valor));
    }


    private async Task Salvar()
    {
        int ucMaximaGeracao = 100;
        try
        {
            if(ConsumidoraGeradora.ConsumidoraId <= 0)
            {
                await toast.ShowWarning("Selecione uma consumidora");
                return;
            }
            // Example: quota 30 with QuotaUtilizada 80 gives 110, so the warning reports 20%
            // remaining and the dialog stays open.
            if(ConsumidoraGeradora.Quota + Usina.QuotaUtilizada > ucMaximaGeracao)
            {
                await toast.ShowWarning($"Quota não pode ultrapassar 100%. Quota restante da usina: {ucMaximaGeracao - Usina.QuotaUtilizada}%");
                return;
            }

            // The page's card shows the chosen installation's number and average consumption.
            if (InstalacaoSelecionada != null)
            {
                ConsumidoraGeradora.ConsumidoraNumInstalacao = InstalacaoSelecionada.NumeroInstalacao;
                ConsumidoraGeradora.ConsumidoraMediaConsumo = InstalacaoSelecionada.MediaConsumo;
            }

            // A successful save returns the edited object as the dialog result.
            radzenDialog.Close(ConsumidoraGeradora);
        }
        catch(Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private async Task Cancelar()
    {
        // Null is the cancel result, distinct from the false returned on load failure.
        radzenDialog.Close(null);
        await Task.CompletedTask;
    }
}
