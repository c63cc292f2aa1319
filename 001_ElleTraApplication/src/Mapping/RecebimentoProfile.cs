/*
 * Sets up AutoMapper conversions between Recebimento and RecebimentoDto in both directions, and
 * copies paging fields into RecebimentosPaginadosQuery. The forward map flattens related entities'
 * names into DTO fields.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Recebimentos.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping
{
    public class RecebimentoProfile : Profile
    {
        public RecebimentoProfile()
        {
            string[] ignorar = [ "Contrato", "Cliente", "CaixaDestino", "TransacaoPix", "Usuario" ];

            CreateMap<Recebimento, RecebimentoDto>()
                .ForMember(d => d.CaixaDestinoDescricao, mo => mo.MapFrom(s => s.CaixaDestino.Descricao))
                .ForMember(d => d.ClienteNome, mo => mo.MapFrom(s => s.Cliente.Nome))
                .ForMember(d => d.UsuarioNome, mo => mo.MapFrom(s => s.Usuario.Nome))
                .ReverseMap()
                .ForAllMembers(mo =>
                {
                    // ForAllMembers follows ReverseMap, so it applies to the DTO-to-Recebimento
                    // map, leaving these navigation properties unset when a DTO is mapped back.
                    if (ignorar.Contains(mo.DestinationMember.Name))
                    {
                        mo.Ignore();
                    }
                });

            CreateMap<BasePagedQuery, RecebimentosPaginadosQuery>();
        }
    }
}
