/*
 * Maps postal code entities to search DTOs, flattening the state's name and the municipality's id
 * and name, with a reverse map back.
 */
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping
{
    public class CepProfile : Profile
    {
        public CepProfile()
        {

            CreateMap<Cep,BuscaCepDto>()
                    .ForMember(d => d.UfNome, mo => mo.MapFrom(s => s.Uf.Nome))
                    .ForMember(d => d.UfId, mo => mo.MapFrom(s => s.UfId))
                    .ForMember(d => d.MunicipioId, mo => mo.MapFrom(s => s.Municipio.Id))
                    .ForMember(d => d.MunicipioNome, mo => mo.MapFrom(s => s.Municipio.Nome))
                    .ReverseMap();
                



        }
    }
}
