/*
 * Registers a two-way AutoMapper map between TipoInstalacao and TipoInstalacaoDto, matching
 * members by name.
 */
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping;

public class TipoInstalacaoProfile : Profile
{
    public TipoInstalacaoProfile()
    {
        CreateMap<TipoInstalacao, TipoInstalacaoDto>().ReverseMap();
    }
}
