/*
 * Registers the AutoMapper maps between the Titulo entity, its client, and the DTOs used for
 * listing, printing and Sicoob boleto exchange. Titulo and TituloDto map both ways, and the
 * reverse direction skips the key and related entities. The print map turns dates into text. The
 * Sicoob map converts Titulo and BoletoSicoobDto in both directions and builds the payer from
 * Cliente through the Cliente→PagadorSicoobDto map. Paging queries and string-to-EstadoTitulo
 * conversion are registered too, all in the constructor that AutoMapper runs when it loads the
 * profile.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Titulos.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Mapping;

public class TituloProfile : Profile
{
    public TituloProfile()
    {
        // Titulo members the TituloDto→Titulo map leaves untouched, so mapping a DTO onto an
        // existing entity cannot overwrite its Id or replace its linked Remessa, CarteiraCobranca,
        // Contrato, Cliente or Recebimento.
        var propsIgnorar = new[] { "Id", "Remessa", "CarteiraCobranca", "Contrato", "Cliente", "Recebimento" };

        // The forward direction flattens names from the linked Cliente, Contrato.Instalacao and
        // CarteiraCobranca into plain DTO fields.
        CreateMap<Titulo, TituloDto>()

            .ForMember(d => d.ClienteNome, o => o.MapFrom(s => s.Cliente.Nome))
            .ForMember(d => d.ContratoNumInstalacao, o => o.MapFrom(s => s.Contrato.Instalacao.NumeroInstalacao))
            .ForMember(d => d.CarteiraCobrancaNome, o => o.MapFrom(s => s.CarteiraCobranca.Nome))
            .ReverseMap()
            .ForAllMembers(o =>
            {
                // ForAllMembers follows ReverseMap, so DestinationMember here is a Titulo member
                // and the ignore list applies only to the DTO→entity direction.
                if (propsIgnorar.Contains(o.DestinationMember.Name))
                    o.Ignore();
            });



        // Both dates become dd/MM/yyyy text, NumFatura takes the title's Id, and the four boleto
        // instructions are copied one-to-one into Instrucao1–4.
        CreateMap<Titulo, TituloImpressaoDto>()
            .ForMember(d => d.NomePagador, o => o.MapFrom(s => s.NomePagador))
            .ForMember(d => d.DataVencimento, o => o.MapFrom(s => s.DataVencimento.Value.ToString("dd/MM/yyyy")))
            .ForMember(d => d.CpfCnpjCliente, o => o.MapFrom(s => s.NumInscricaoPagador))
            .ForMember(d => d.NumInstalacao, o => o.MapFrom(s => s.Contrato.Instalacao.NumeroInstalacao))
            .ForMember(d => d.NumCliente, o => o.MapFrom(s => s.Cliente.NumeroClienteConcessionaria))
            .ForMember(d => d.NumFatura, o => o.MapFrom(s => s.Id))
            .ForMember(d => d.TipoInstalacao, o => o.MapFrom(s => s.Contrato.Instalacao.TipoInstalacao.TipoLigacaoPadrao))
            .ForMember(d => d.ValorTotal, o => o.MapFrom(s => s.ValorTitulo))
            .ForMember(d => d.Instrucao1, o => o.MapFrom(s => s.InstrucaoBoleto1))
            .ForMember(d => d.Instrucao2, o => o.MapFrom(s => s.InstrucaoBoleto2))
            .ForMember(d => d.Instrucao3, o => o.MapFrom(s => s.InstrucaoBoleto3))
            .ForMember(d => d.Instrucao4, o => o.MapFrom(s => s.InstrucaoBoleto4))
            .ForMember(d => d.DataEmissao, o => o.MapFrom(s => s.DataEmissao.Value.ToString("dd/MM/yyyy")))
            .ForMember(d => d.ValorKwh, o => o.MapFrom(s => s.Contrato.ValorKwh));

        // Entidade <-> BoletoSicoobDto (dois sentidos)
        CreateMap<Titulo, BoletoSicoobDto>()
            .ForMember(d => d.SeuNumero, o => o.MapFrom(s => s.Id.ToString()))
            .ForMember(d => d.CodigoEspecieDocumento, o => o.MapFrom(s => s.EspecieTitulo))
            .ForMember(d => d.Valor, o => o.MapFrom(s => s.ValorTitulo))

            .ForMember(d => d.Pagador, o => o.MapFrom(s => s.Cliente))

            .ForMember(d => d.NumeroCliente, o => o.MapFrom(s => s.CarteiraCobranca.NumeroClienteSicoob))
            .ForMember(d => d.NumeroContaCorrente, o => o.MapFrom(s => s.CarteiraCobranca.ContaCorrente))
            .ForMember(d => d.IdentificacaoBoletoEmpresa, o => o.MapFrom(s => ""))
            .ForMember(d => d.BeneficiarioFinal, o => o.Ignore())
            .ForMember(d => d.MensagensInstrucao, o => o.MapFrom(s => new List<string>()))
            .ReverseMap()
            .ForMember(d => d.EspecieTitulo, o => o.MapFrom(s => s.CodigoEspecieDocumento))
            .ForMember(d => d.ValorTitulo, o => o.MapFrom(s => s.Valor))
            .ForMember(d => d.Cliente, o => o.Ignore());

        // Conversor de DTO de TITULO
        CreateMap<BoletoSicoobDto, TituloDto>()
            .ForMember(d => d.EspecieTitulo, o => o.MapFrom(s => s.CodigoEspecieDocumento))
            .ForMember(d => d.ValorTitulo, o => o.MapFrom(s => s.Valor))
            .ForMember(d => d.Estado, o => o.MapFrom(s => s.SituacaoBoleto));


        // Endereco joins street, number and complement, e.g. "Rua A", "10", "Apto 2" gives "Rua A,
        // 10 Apto 2"; an empty complement leaves a trailing space. Email is assigned only when the
        // client's Email is not null.
        CreateMap<Cliente, PagadorSicoobDto>()
           .ForMember(d => d.NumeroCpfCnpj, o => o.MapFrom(s => s.CpfCnpj))
           .ForMember(d => d.Uf, o => o.MapFrom(s => s.Municipio.Uf.Sigla))
           .ForMember(d => d.Cidade, o => o.MapFrom(s => s.Municipio.Nome))
           .ForMember(d => d.Endereco, o => o.MapFrom(s => $"{s.EndLogradouro}, {s.EndNumero} {s.EndComplemento}"))
           .ForMember(d => d.Cep, o => o.MapFrom(s => s.EndCep))
           .ForMember(d => d.Bairro, o => o.MapFrom(s => s.EndBairro))
           .ForMember(d => d.Email, o => o.Condition(s => s.Email != null));

        // Copies the shared paging members by matching names.
        CreateMap<BasePagedQuery, TitulosPaginadosQuery>();

        // One converter instance handles every string→EstadoTitulo member mapping in the
        // configuration.
        CreateMap<string, EstadoTitulo>()
        .ConvertUsing(new EstadoTituloConverter());

    }
}
