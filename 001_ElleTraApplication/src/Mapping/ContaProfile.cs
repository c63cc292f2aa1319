/*
 * Maps the account entity to its DTO with the bank name flattened, and maps back without the
 * related bank, collections and users. It also copies the base paging fields into two paged
 * queries.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Contas.Queries;
using ElleTra.Domain.Entities;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Mapping;

public class ContaProfile : Profile
{
    /// <summary>
    /// As a field initializer, it is set before the constructor body registers the maps that read
    /// it.
    /// </summary>
    string[] MembrosExclusos = new[] { nameof(Conta.Banco), nameof(Conta.CarteirasCobranca),
                nameof(Conta.Usuarios), nameof(Conta.UsuariosFechamento), nameof(Conta.Recebimentos) };
    public ContaProfile()
    {

        // Entidade -> Dto
        CreateMap<Conta, ContaDto>()
            .ForMember(d => d.BancoNome, mo => mo.MapFrom(s => s.Banco.Nome))
            .ReverseMap()
            .ForAllMembers(mo =>
            {
                if (MembrosExclusos.Contains(mo.DestinationMember.Name))
                    mo.Ignore();
            });

        CreateMap<BasePagedQuery, CaixasPaginadosQuery>();
        CreateMap<BasePagedQuery, ContasPaginadasQuery>();
    }
}
