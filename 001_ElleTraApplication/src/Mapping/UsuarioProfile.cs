/*
 * Configures the AutoMapper maps between users and their DTOs, and the map that copies base paging
 * fields into the user paging query.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Usuarios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping;

public class UsuarioProfile : Profile
{
    public UsuarioProfile()
    {
        string[] Ignorar = { "CaixaRecebimento", "CaixaDestinoFechamento", "GrupoUsuario", "FotoUsuario", "SenhaHash" };
        CreateMap<Usuario, UsuarioDto>()
            .ForMember(d => d.SenhaHash, mo => mo.Ignore())
            .ForMember(d => d.CaixaDestinoFechamentoDescricao, mo => mo.MapFrom(s => s.CaixaDestinoFechamento.Descricao))
            .ForMember(d => d.CaixaRecebimentoDescricao, mo => mo.MapFrom(s => s.CaixaRecebimento.Descricao))
            .ForMember(d => d.GrupoUsuarioNome, mo => mo.MapFrom(s => s.GrupoUsuario.Nome))
            .ReverseMap()
            .ForAllMembers(mo =>
            {
                if (Ignorar.Contains(mo.DestinationMember.Name))
                {
                    mo.Ignore();
                }
            });

        _ = CreateMap<BasePagedQuery, UsuariosPaginadosQuery>();
    }
}
