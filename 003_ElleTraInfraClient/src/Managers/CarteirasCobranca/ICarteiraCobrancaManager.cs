/*
 * Declares the billing-wallet calls that the WebAssembly app resolves to CarteiraCobrancaManager.
 * Plain record data goes through SaveAsync, while the Efí certificate and each image are changed
 * by separate commands. Webhooks are listed, added and removed through their own calls.
 */
using ElleTra.Application.Features.CarteirasCobranca.Commands;
using ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Commands.RemoveWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Responses.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.CarteirasCobranca;

/// <summary>
/// Billing wallets: CRUD, certificate and image settings, and webhook management.
/// </summary>
public interface ICarteiraCobrancaManager : IManager
{
    Task<IResponse> ExcluirAsync(int id);
    /// <summary>
    /// Returns the wallet as a CarteiraCobrancaDto for the add and edit form.
    /// </summary>
    Task<IResponse<CarteiraCobrancaDto>> GetAddEditModelByIdAsync(int id);
    Task<IResponse<List<CarteiraCobrancaDto>>> ObterTodasAsync();
    Task<IResponse<ListaPaginada<CarteiraCobrancaDto>>> GetCaretirasCobrancaPaginadasAsync(CarteirasCobrancaPaginadasQuery query);
    Task<IResponse<int>> SaveAsync(CarteiraCobrancaDto request);
    /// <summary>
    /// Each of these edit calls carries one command and returns an int in the response, apart from
    /// SaveAsync.
    /// </summary>
    Task<IResponse<int>> EditCertificadoEfi(AddEditCertificadoEfiCommand request);
    Task<IResponse<int>> EditFundoEndBoleto(EditImagemFundoEndBoletoCartCobCommand request);
    Task<IResponse<int>> EditImagemUsoCorreios(EditImagemParaUsoCorreiosCartCobCommand request);
    Task<IResponse<int>> EditLogoBoleto(EditLogoBoletoCommand request);
    Task<IResponse<int>> EditSeloMalaDireta(EditSeloMalaDiretaCartCobCommand request);
    /// <summary>
    /// The answer keeps the Efí JSON names, chave and webhookUrl, for each item.
    /// </summary>
    Task<IResponse<WebhookListResponse>> GetWebhooksAsync(GetWebhooksQuery request);
    /// <summary>
    /// The outcome comes back as a bool in the data; AdicionarWebhookAsync returns no data.
    /// </summary>
    Task<IResponse<bool>> RemoveWebhookAsync(RemoveWebhookCommand request);
    Task<IResponse> AdicionarWebhookAsync(ConfigWebhookCommand request);
}
