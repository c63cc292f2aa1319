/*
 * Maps installations to a flattened DTO. The DTO carries names from the related municipality,
 * state, client and installation type, plus quota and remaining-generation totals computed from
 * the consumer links. The reverse map skips navigation and collection members, so DTO data fills
 * only scalar fields. Two paged queries are also built from the base paged query.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Application.Models.DTOs;
using System.Linq;

namespace ElleTra.Application.Mapping
{
    public class InstalacaoProfile : Profile
    {
        public InstalacaoProfile()
        {
            var ignorar = new[] {  "Cliente", "TipoInstalacao", "Municipio", "Cep",
                                    "InstalacaoGeradora", "Consumidoras", "Consorcio", "Contratos", "Geradoras" };
            
            // QuotaUtilizada adds the Quota of every consumer link, giving 0 when there are none.
            // GeracaoRestante subtracts the linked consumers' MediaConsumo from GeracaoOferecia,
            // so 1000 minus 300 and 200 gives 500.
            CreateMap<Instalacao, InstalacaoDto>()
                .ForMember(d => d.UfId, 
                           opt => opt.MapFrom(s => s.Municipio.Uf.Id))
                .ForMember(d => d.UfSigla, 
                           opt => opt.MapFrom(s => s.Municipio.Uf.Sigla))
                .ForMember(d => d.MunicipioNome,
                           opt => opt.MapFrom(s => s.Municipio.Nome))
                .ForMember(d => d.ClienteNome,
                           opt => opt.MapFrom(s => s.Cliente.Nome))
                .ForMember(d => d.TipoInstalacaoDescricao,
                           opt => opt.MapFrom(s => s.TipoInstalacao.Descricao))
                .ForMember(d => d.TipoLigacaoPadrao,
                           opt => opt.MapFrom(s => s.TipoInstalacao.TipoLigacaoPadrao))
                .ForMember(d => d.QuotaUtilizada,
                           opt =>
                                opt.MapFrom(s => s.Consumidoras.Sum(x => x.Quota)))
                .ForMember(d => d.GeracaoRestante,
                           opt =>
                                opt.MapFrom(s => s.GeracaoOferecia - s.Consumidoras.Sum(x => x.Consumidora.MediaConsumo)))
                .ReverseMap()
                .ForAllMembers(opt =>
                {
                    // Runs once for each reverse-map destination member. Names found in ignorar
                    // are not assigned from the DTO.
                    if (ignorar.Contains(opt.DestinationMember.Name))
                    {
                        opt.Ignore();
                    }
                });

            

            CreateMap<BasePagedQuery, InstalacoesPaginadasQuery>();
            CreateMap<BasePagedQuery, UsinasPaginadasQuery>();
            
        }
    }
}
