/*
 * Registers AutoMapper maps from the client entity to its list, detail, selection and command
 * shapes, flattening names from the related municipality, state and client group. Where ReverseMap
 * adds the backward direction, related objects are ignored so that only the entity's own members
 * are set.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Clientes.Commands.AddEditCliente;
using ElleTra.Application.Features.Clientes.Commands.AutoCadastro;
using ElleTra.Application.Features.Clientes.Queries;
using ElleTra.Application.Features.Clientes.Queries.GetClienteSelecao;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping;

public class ClienteProfile : Profile
{
    public ClienteProfile()
    {
        // Members left untouched when a ClienteDto is mapped back onto a Cliente.
        string[] propsExclusas = [
            nameof(Cliente.GrupoCliente),
            nameof(Cliente.Cep),
            nameof(Cliente.Municipio),
            nameof(Cliente.AnivesarioDia),
            nameof(Cliente.AniversarioMes)
        ];
        // In the backward direction, MunicipioNome and the similar name fields are not unflattened
        // into Municipio or GrupoCliente.
        CreateMap<Cliente, GetClientesPaginadosResult>()
            .ForMember(d => d.MunicipioNome, mo => mo.MapFrom(s => s.Municipio.Nome))
            .ForMember(d => d.UfSigla, mo => mo.MapFrom(s => s.Municipio.Uf.Sigla))
            .ForMember(d => d.GrupoClienteNome, mo => mo.MapFrom(s => s.GrupoCliente.Nome))
            .ReverseMap()
            .ForMember(d => d.Municipio, mo => mo.Ignore())
            .ForMember(d => d.GrupoCliente, mo => mo.Ignore());

        CreateMap<Cliente, ClienteDto>()
            .ForMember(d => d.MunicipioNome, mo => mo.MapFrom(s => s.Municipio.Nome))
            .ForMember(d => d.UfSigla, mo => mo.MapFrom(s => s.Municipio.Uf.Sigla))
            .ForMember(d => d.GrupoClienteNome, mo => mo.MapFrom(s => s.GrupoCliente.Nome))
            .ForMember(d => d.UfId, mo => mo.MapFrom(s => s.Municipio.UfId))
            .ForMember(d => d.DataNascimento, mo => mo.MapFrom(s => s.DataNascimento))
            .ReverseMap()
            .ForMember(d => d.DataNascimento, mo => mo.MapFrom(s => s.DataNascimento))
            .ForAllMembers(mo =>
            {
                // This rule follows ReverseMap, so it affects only the DTO-to-entity direction.
                if (propsExclusas.Contains(mo.DestinationMember.Name))
                    mo.Ignore();
            });

        // The GrupoDevoto fields take the client group's id and name, and this map works in one
        // direction only.
        CreateMap<Cliente, ClienteSelecaoResult>()
            .ForMember(d => d.UfSigla, mo => mo.MapFrom(s => s.Municipio.Uf.Sigla))
            .ForMember(d => d.GrupoDevotoId, mo => mo.MapFrom(s => s.GrupoClienteId))
            .ForMember(d => d.GrupoDevotoNome, mo => mo.MapFrom(s => s.GrupoCliente.Nome));

        // This needs a map from Cliente to Model's type as well.
        CreateMap<Cliente, AddEditClienteCommand>()
            .ForMember(d => d.Model, mo => mo.MapFrom(s => s));

        // DateOnly? becomes DateTime? at midnight, and the time is dropped on the way back:
        // 2000-05-10 gives 2000-05-10 00:00, and 2000-05-10 15:30 gives 2000-05-10. A null value
        // stays null in both directions.
        CreateMap<Cliente, AutoCadastroCommand>()
            .ForMember(d => d.UfId, mo => mo.MapFrom(s => s.Municipio.UfId))
            .ForMember(d => d.DataNascimento, mo => mo.MapFrom(s => s.DataNascimento.HasValue ? s.DataNascimento.Value.ToDateTime(TimeOnly.MinValue) : (DateTime?)null))
            .ReverseMap()
            .ForMember(d => d.DataNascimento, mo => mo.MapFrom(s => s.DataNascimento.HasValue ? DateOnly.FromDateTime(s.DataNascimento.Value) : (DateOnly?)null))
            .ForMember(d => d.Municipio, mo => mo.Ignore());

        // Copies the shared paging fields by name.
        CreateMap<BasePagedQuery, ClienteContratosPaginadosQuery>();
    }
}
