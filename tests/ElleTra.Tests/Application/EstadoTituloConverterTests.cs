/*
 * Maps a BoletoSicoobDto to a TituloDto with a mapper built once from TituloProfile, and checks
 * the Estado produced for each SituacaoBoleto text.
 */
using AutoMapper;
using ElleTra.Application.Mapping;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Enums;

namespace ElleTra.Tests.Application;

public class EstadoTituloConverterTests
{
    private static readonly IMapper mapper = new MapperConfiguration(c => c.AddProfile<TituloProfile>()).CreateMapper();

    [Theory]
    [InlineData("Em Aberto", EstadoTitulo.EmAberto)]
    [InlineData("ENTRADA NORMAL", EstadoTitulo.EmAberto)]
    [InlineData("Liquidado", EstadoTitulo.Liquidado)]
    [InlineData("Baixado", EstadoTitulo.Baixado)]
    [InlineData("Protestado", EstadoTitulo.Outros)]
    [InlineData(null, EstadoTitulo.Outros)]
    public void Situacao_do_banco_vira_estado_do_titulo(string situacao, EstadoTitulo estado) =>
        Assert.Equal(estado, mapper.Map<TituloDto>(new BoletoSicoobDto { SituacaoBoleto = situacao }).Estado);
}
