/*
 * AutoMapper converter from status text to EstadoTitulo, matched without regard to case. Two
 * different texts both give EmAberto, and null or unrecognised text gives Outros; for example,
 * "LIQUIDADO" gives Liquidado.
 */
using AutoMapper;
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Mapping;

internal class EstadoTituloConverter : ITypeConverter<string, EstadoTitulo>
{
    public EstadoTitulo Convert(string source, EstadoTitulo destination, ResolutionContext context) => source == null
        ? EstadoTitulo.Outros
        : source.ToLower() switch
        {
            "baixado" => EstadoTitulo.Baixado,
            "em aberto" => EstadoTitulo.EmAberto,
            "entrada normal" => EstadoTitulo.EmAberto,
            "liquidado" => EstadoTitulo.Liquidado,
            _ => EstadoTitulo.Outros,
        };
}
