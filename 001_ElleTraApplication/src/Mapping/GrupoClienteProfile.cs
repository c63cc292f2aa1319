/*
 * Maps client groups to and from their DTO by matching member names. It also copies the shared
 * paging fields from a base paged query into the client-group query.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.GruposClientes.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping
{
    public class GrupoClienteProfile : Profile
    {
        public GrupoClienteProfile()
        {
            CreateMap<GrupoCliente, GrupoClienteDto>()
                .ReverseMap();

            CreateMap<BasePagedQuery, GruposClientesPaginadosQuery>();
        }
    }
}
