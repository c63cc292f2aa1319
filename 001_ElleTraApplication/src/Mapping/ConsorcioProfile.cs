/*
 * Maps the consortium entity to its DTO and back. The backward map ignores Instalacoes, so that
 * collection is not replaced from the DTO.
 */
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping;

public class ConsorcioProfile : Profile
{
    public ConsorcioProfile()
    {
        string[] ignorar = [nameof(Consorcio.Instalacoes)];
        CreateMap<Consorcio, ConsorcioDto>()
            .ReverseMap()
            .ForAllMembers(d => { if (ignorar.Contains(d.DestinationMember.Name)) d.Ignore(); });
    }
}
