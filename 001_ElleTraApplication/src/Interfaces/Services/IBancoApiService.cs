/*
 * Bank boleto operations, each answering with an IResponse. EnviarBoletosHandler calls
 * IncluirBoleto and, on success, copies CodigoBarras, LinhaDigitavel and NossoNumero from Data
 * onto the título; on failure it reads Messages.
 */
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Interfaces.Services;

public interface IBancoApiService
{
    Task<IResponse<BoletoSicoobDto>> IncluirBoleto(BoletoSicoobDto boleto, int carteiraCobrancaId);

    Task<IResponse<Titulo>> GerarBoletoFatura(ItemPropectoCobrancaDto item, int mesRef, int anoRef, DateOnly? vencimento);

    Task<IResponse> BaixarBoleto(int? nossoNumero, int carteiraCobrancaId);

    Task<IResponse> AlterarVencimentoBoleto(Titulo titulo, DateOnly novoVencimento, int carteiraCobrancaId);

    Task<IResponse<BoletoSicoobDto>> ConsultarBoleto(int nossoNumero, int carteiraCobrancaId);

    Task<IResponse<List<TituloDto>>> ConsultarBoletosPagador(string cpfCnpj, DateOnly? inicio, DateOnly? fim);
}
