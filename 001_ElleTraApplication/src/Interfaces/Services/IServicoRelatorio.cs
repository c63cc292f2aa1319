/*
 * Report contract whose methods return the generated file as bytes; GerarReciboFechamentoCaixa
 * takes an untyped opcoes object.
 */
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Interfaces.Services;

public interface IServicoRelatorio
{
    Task<byte[]> GerarReciboFechamentoCaixa(Conta caixa, object opcoes);

    Task<byte[]> GerarRelatorioRecebimentos(RelatorioRecebimentosRequest request);
}
