/*
 * Sends the selected títulos to IncluirBoleto one by one, storing CodigoBarras, LinhaDigitavel and
 * NossoNumero from each accepted answer and marking each refused título Rejeitado with the
 * returned messages, then saves once and returns every loaded título.
 */
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Application.Features.Titulos.Commands;

internal partial class EnviarBoletosHandler
{
    /// <summary>
    /// Registers each título at the bank, as TitulosEmitidosEventHandler does, and answers them
    /// with what the bank returned.
    /// </summary>
    public async Task<IResponse<List<TituloDto>>> Handle(EnviarBoletosCommand request, CancellationToken cancellationToken)
    {
        // Ids with no row are simply absent from the result; an empty id list gives an empty,
        // successful answer.
        var titulos = await repo.Titulos
            .Include(x => x.CarteiraCobranca)
            .Include(x => x.Cliente)
            .ThenInclude(x => x.Municipio)
            .ThenInclude(x => x.Uf)
            .Where(x => request.TitulosIds.Contains(x.Id))
            .ToListAsync(cancellationToken);

        foreach (var titulo in titulos)
        {
            var map = mapper.Map<BoletoSicoobDto>(titulo);
            // The Pagador address fields come from the título itself, replacing whatever the
            // mapping put there.
            map.Pagador.Endereco = titulo.EnderecoCompleto;
            map.Pagador.Cidade = titulo.Cidade;
            map.Pagador.Cep = titulo.Cep;
            map.Pagador.Uf = titulo.Uf;

            var ret = await _sicoobService.IncluirBoleto(map, titulo.CarteiraCobrancaId);
            if (!ret.Succeeded)
            {
                logger.LogError(string.Join("; ", ret.Messages));
                titulo.Estado = EstadoTitulo.Rejeitado;
                titulo.MotivoOcorrenciaTexto = string.Join("; ", ret.Messages);
                // A refused título is still saved and returned, with its reasons joined by "; ".
                continue;
            }

            titulo.CodigoBarras = ret.Data.CodigoBarras;
            titulo.LinhaDigitavel = ret.Data.LinhaDigitavel;
            titulo.NossoNumero = ret.Data.NossoNumero;
            titulo.Estado = EstadoTitulo.EmAberto;
        }

        // One save covers accepted and rejected títulos alike.
        await repo.SaveChangesAsync(cancellationToken);

        return await Response<List<TituloDto>>.SuccessAsync(mapper.Map<List<TituloDto>>(titulos));
    }
}
