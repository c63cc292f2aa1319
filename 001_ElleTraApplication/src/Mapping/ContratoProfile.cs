/*
 * Maps a contract to its DTO with the client, installation number, billing wallet, consortium and
 * creator names flattened. It maps back while ignoring every related object and the payment and
 * title collections.
 */
namespace ElleTra.Application.Mapping;
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

public class ContratoProfile : Profile
{
    /// <summary>
    /// Read by the constructor's reverse-map rule, and as a field initializer it is ready before
    /// the constructor body runs.
    /// </summary>
    string[] ignorar = [nameof(Contrato.CriadoPorUsuario), nameof(Contrato.Consorcio), nameof(Contrato.CarteiraCobranca), nameof(Contrato.Instalacao), nameof(Contrato.Cliente),
            nameof(Contrato.Pagamentos), nameof(Contrato.Titulos)];
    public ContratoProfile()
    {
        CreateMap<Contrato, ContratoDto>()
            .ForMember(d => d.ClienteNome, mo => mo.MapFrom(s => s.Cliente.Nome))
            .ForMember(d => d.InstalacaoNumero, mo => mo.MapFrom(s => s.Instalacao.NumeroInstalacao))
            .ForMember(d => d.CarteiraCobrancaNome, mo => mo.MapFrom(s => s.CarteiraCobranca.Nome))
            .ForMember(d => d.ConsorcioNome, mo => mo.MapFrom(s => s.Consorcio.Nome))
            .ForMember(d => d.CriadoPorUsuarioNome, mo => mo.MapFrom(s => s.CriadoPorUsuario.Nome))
            .ReverseMap()
            .ForAllMembers(d => { if (ignorar.Contains(d.DestinationMember.Name)) d.Ignore(); });
    }
}
