/*
 * Maps municipalities one way to their DTO, with no reverse map. It also copies the paging fields
 * from the base paged query into the per-state municipality query.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Localidades.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping
{
    public class MunicipioProfile : Profile
    {
        public MunicipioProfile()
        {
            CreateMap<Municipio, MunicipioDto>();

            CreateMap<BasePagedQuery, GetMunicipiosPorUfIdPaginadosQuery>();
        }
    }
}
