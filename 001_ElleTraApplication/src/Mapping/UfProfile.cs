/*
 * Registers a two-way AutoMapper map between the Uf entity and its DTO, matching members by name.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping;

public class UfProfile : Profile
{
    public UfProfile()
    {
        _ = CreateMap<Uf, UfDto>().ReverseMap();
    }
}
