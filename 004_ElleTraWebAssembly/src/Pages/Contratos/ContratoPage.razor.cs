/*
 * Code-behind for a Blazor page that creates or edits a contract inside a Radzen dialog. On
 * initialization it loads the consortium and billing-portfolio lists, then either builds a new
 * contract for the given client or fetches the existing one, and finally loads that client's
 * installations. Salvar validates the required selections before calling the contract manager, and
 * the dialog result reports whether a save happened. Load failures appear as toasts and leave the
 * matching field unassigned.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.Consorcios;
using ElleTra.Infra.Client.Managers.Contratos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;

namespace ElleTra.WebAssembly.Pages.Contratos;

public partial class ContratoPage
{
    [Inject]
    private IJSRuntime js { get; set; }
    [Inject]
    private DialogService radzenDialog { get; set; }
    [Inject]
    private NavigationManager Navigation { get; set; }
    [Inject]
    private IToastNotification toast { get; set; }

    [Inject]
    public IContratoManager contratoManager { get; set; }
    [Inject]
    public IClienteManager clienteManager { get; set; }
    [Inject]
    public ICarteiraCobrancaManager carteirasManager { get; set; }
    [Inject]
    public IConsorcioManager consorciosManager { get; set; }

    /// <summary>
    /// A value of 0 means a new contract. Any other value loads that contract from the server.
    /// </summary>
    [Parameter] public int ContratoId { get; set; }
    /// <summary>
    /// Used as given for a new contract. For an existing contract it is overwritten with the loaded
    /// contract's ClienteId.
    /// </summary>
    [Parameter] public int ClienteId { get; set; }

    /// <summary>
    /// Every value of the enum, offered as the contract type choices.
    /// </summary>
    private IEnumerable<TipoContrato> tiposContrato = Enum.GetValues<TipoContrato>().ToList();

    private LoadingDialog loadingDialog = null!;
    /// <summary>
    /// Stays null if loading an existing contract fails, because CarregarDados returns before
    /// assigning it.
    /// </summary>
    private ContratoDto Contrato = null!;
    private IEnumerable<ConsorcioDto> listaConsorcios = null!;
    private List<InstalacaoDto> instalacoesCliente;
    private List<CarteiraCobrancaDto> carteirasCobranca;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Consortiums load first, then billing portfolios, then the contract. CarregarDados
        // fetches the portfolios a second time itself.
        await CarragarConsorcios();
        await CarragarCarteirasCobranca();
        await CarregarDados();
    }

    private async Task CarregarDados()
    {
        await CarragarCarteirasCobranca();

        // A new contract starts on today's local date, ends on the same day one year later,
        // defaults to energy compensation and is linked to ClienteId.
        if (ContratoId == 0)
        {
            Contrato = new ContratoDto();
            Contrato.DataInicio = DateOnly.FromDateTime(DateTime.Now);
            Contrato.DataFim = Contrato.DataInicio.AddYears(1);
            Contrato.TipoContrato = TipoContrato.CompensacaoEnergetica;
            Contrato.ClienteId = ClienteId;
        }
        else
        {
            var response = await contratoManager.ObterAsync(ContratoId);
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            Contrato = response.Data;
            // Makes the installation lookup below use the loaded contract's own client rather than
            // the route parameter.
            ClienteId = Contrato.ClienteId;
        }

        // Runs only after ClienteId is settled. It is skipped when loading an existing contract
        // fails.
        await CarregarInstalacoes();
    }

    private async Task CarragarCarteirasCobranca()
    {
        try
        {
            var response = await carteirasManager.ObterTodasAsync();
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }

            carteirasCobranca = response.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private async Task CarragarConsorcios()
    {
        try
        {
            var response = await consorciosManager.ObterTodosAsync();
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            listaConsorcios = response.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private async Task CarregarInstalacoes()
    {
        try
        {
            // The list is fetched by ClienteId, so this must run after CarregarDados has settled
            // that value.
            var response = await clienteManager.GetInstalacoesSemContratoPorClienteId(ClienteId);
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            instalacoesCliente = response.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private async Task Salvar()
    {
        try
        {
            // An ID below 1 counts as not selected. The checks run in order and stop at the first
            // missing field, each with its own warning.
            if (Contrato.InstalacaoId < 1)
            {
                await toast.ShowWarning("Selecione uma instalação");
                return;
            }

            if (Contrato.CarteiraCobrancaId < 1)
            {
                await toast.ShowWarning("Selecione uma carteira de cobrança");
                return;
            }

            // A consortium and a kWh price above zero are required only for energy compensation
            // contracts. Other types skip both checks.
            if(Contrato.TipoContrato == TipoContrato.CompensacaoEnergetica)
            {
                if (Contrato.ConsorcioId < 1)
                {
                    await toast.ShowWarning("Selecione um consórcio");
                    return;
                }

                if(Contrato.ValorKwh <= 0)
                {
                    await toast.ShowWarning("Informe o valor do KWh");
                    return;
                }
            }

            var response = await contratoManager.SalvarAsync(Contrato);
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            await toast.ShowSuccess("Contrato salvo com sucesso");
            // Closing with true tells the caller the contract was saved. A rejected or failed save
            // leaves the dialog open.
            radzenDialog.Close(true);
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    private void Cancelar()
    {
        // A false result tells the caller nothing was saved.
        radzenDialog.Close(false);
    }
}
