/*
 * Declares TituloDto operations beyond IBaseManager<TituloDto>, from a run over a
 * ProspectoCobrancaDto to BoletoSicoobDto lookups. Batch members take int id arrays and return
 * lists of TituloDto or TituloImpressaoDto, while single-id members return one item or a bare
 * IResponse.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Features.Faturas.Commands;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Titulos.Commands;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Titulos;

public interface ITituloManager : IBaseManager<TituloDto>
{
    Task<IResponse<RetornoEmissaoFaturasDto>> GerarFaturamentoPorProspectoAsync(ProspectoCobrancaDto query);
    Task<IResponse<List<TituloImpressaoDto>>> ImprimirTitulosAsync(int[] ids);
    /// <summary>
    /// Takes no ids, so which titles it covers is not chosen by the caller.
    /// </summary>
    Task<IResponse<List<TituloImpressaoDto>>> ImprimirTitulosNaoImpressosAsync();
    Task<IResponse<List<TituloDto>>> EnviarTitulosAsync(int[] ids);
    Task<IResponse<TituloDto>> EnviarTituloAsync(int ids);
    Task<IResponse> BaixarTituloAsync(int id);
    Task<IResponse> AlterarVencimentoAsync(AlterarVencimentoCommand command);
    Task<IResponse<int>> EmitirFaturaAsync(EmitirFaturaCommand request);
    /// <summary>
    /// Looks up by an int nossoNumero rather than by a title id.
    /// </summary>
    Task<IResponse<BoletoSicoobDto>> ConsultarBoletoSicoobAsync(int nossoNumero);
    Task<IResponse<List<TituloDto>>> ConsultarBoletosPagadorAsync(BoletosPagadorQuery query);
    Task<IResponse> AtribuirContrato(AtribuirContratoCommand req);
    Task<IResponse> MarcarFaturasComoImpressasAsync(int[] ids);   
    
}
