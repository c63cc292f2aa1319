/*
 * Defines AutoMapper maps for collection wallets. The forward map flattens the names of the linked
 * pix wallet, bank and certificate file, plus the destination account's description, into plain
 * DTO fields. The reverse map skips every destination member named in MembrosExclusos, so mapping
 * a DTO back leaves these entity members as they were.
 */
using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using System;
using System.Linq;

namespace ElleTra.Application.Mapping
{
    public class CarteiraCobrancaProfile : Profile
    {
        /// <summary>
        /// Names are matched exactly and case-sensitively against each destination member of the
        /// reverse map.
        /// </summary>
        string[] MembrosExclusos = new string[] { "ArquivoEFICertificado", "ImagemFundoEnderecoBoleto", "ImagemParaUsoCorreios", "LogoEnderecoBoleto", "SeloMalaDireta", "Banco", "DestinoConta", "Remessas", "Titulos", "Retornos", "CarteiraParaBaixaViaPix" };
        public CarteiraCobrancaProfile()
        {

            CreateMap<CarteiraCobranca, CarteiraCobrancaDto>()
                .ForMember(d => d.CarteiraParaBaixaViaPixNome, mo => mo.MapFrom(x => x.CarteiraParaBaixaViaPix.Nome))
                .ForMember(d => d.BancoNome, mo => mo.MapFrom(x => x.Banco.Nome))
                .ForMember(d => d.DestinoContaDescricao, mo => mo.MapFrom(x => x.DestinoConta.Descricao))
                .ForMember(d => d.ArquivoCertificadoNome, mo => mo.MapFrom(x => x.ArquivoCertificado.Nome))
                .ReverseMap().ForAllMembers(mo =>
                {
                    
                     if (MembrosExclusos.Contains(mo.DestinationMember.Name))
                    {
                        mo.Ignore();
                    }
                });
            
        }
    }
}
