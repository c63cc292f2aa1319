/*
 * Maps a consumer-generator link to its DTO, flattening the installation numbers and the offered
 * generation from the two related installations. It maps back without touching those related
 * objects.
 */
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping;

public class ConsumidoraGeradoraProfile : Profile
{
    public ConsumidoraGeradoraProfile()
    {
        // Used only by the reverse map, so only the link's own members are written.
        var ignorar = new string[] { nameof(ConsumidoraGeradora.Consumidora), nameof(ConsumidoraGeradora.Geradora) };
        
        CreateMap<ConsumidoraGeradora, ConsumidoraGeradoraDto>()
            .ForMember(d => d.GeradoraNumInstalacao, o => o.MapFrom(s => s.Geradora.NumeroInstalacao))
            .ForMember(d => d.ConsumidoraNumInstalacao, o => o.MapFrom(s => s.Consumidora.NumeroInstalacao))
            .ForMember(d => d.GeradoraGeracaoOferecida, o => o.MapFrom(s => s.Geradora.GeracaoOferecia))
            .ReverseMap()
            .ForAllMembers(d => { if (ignorar.Contains(d.DestinationMember.Name)) d.Ignore(); });
    }
}
