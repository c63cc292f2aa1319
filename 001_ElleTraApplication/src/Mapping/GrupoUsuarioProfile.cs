/*
 * Maps user groups to and from their DTO in both directions, relying only on matching member
 * names.
 */
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping
{
    public class GrupoUsuarioProfile : Profile
    {
        public GrupoUsuarioProfile()
        {
            CreateMap<GrupoUsuario, GrupoUsuarioDto>()
                .ReverseMap();
        }
    }
}
