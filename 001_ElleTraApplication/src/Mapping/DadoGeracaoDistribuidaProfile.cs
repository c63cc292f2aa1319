/*
 * Registers AutoMapper maps that link distributed-generation records, their DTO and
 * billing-prospect items, plus a copy from the base paged query. Fields with different names are
 * paired by hand in each direction, and the DTO-to-entity direction builds the period date from
 * separate year and month numbers.
 */
using AutoMapper;
using ElleTra.Application.Features;
using ElleTra.Application.Features.DadosGeracaoDistribuida.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using System;

namespace ElleTra.Application.Mapping
{
    public class DadoGeracaoDistribuidaProfile : Profile
    {
        public DadoGeracaoDistribuidaProfile()
        {
            // Options after ReverseMap apply to DTO-to-entity mapping. Periodo becomes day 1 of
            // PeriodoMes in PeriodoAno, so a month of 13 makes DateOnly throw, and Id stays unset.
            CreateMap<DadoGeracaoDistribuida, DadoGeracaoDistribuidaDto>()
                .ReverseMap()
                .ForMember(d => d.Periodo,
                           opt => 
                                opt.MapFrom(s => new DateOnly(s.PeriodoAno,s.PeriodoMes,1)))
                .ForMember(d => d.Id,
                           opt =>
                                opt.Ignore());

            CreateMap<BasePagedQuery, DadosGeracaoPaginadosQuery>();
            // InstalacaoRecedora is never filled from an item. The renamed pairs are repeated
            // after ReverseMap because name matching alone would not link them.
            CreateMap<ItemPropectoCobrancaDto, DadoGeracaoDistribuida>()
                .ForMember(d => d.Instalacao,
                           opt =>
                                opt.MapFrom(s => s.NumeroInstalacao))
                .ForMember(d => d.InstalacaoRecedora,
                           opt =>
                                opt.Ignore())
                .ForMember(d => d.Compensacao,
                            opt =>
                                opt.MapFrom(s => s.Injetado))
                .ReverseMap()
                .ForMember(d => d.NumeroInstalacao,
                            opt =>
                                opt.MapFrom(s => s.Instalacao))
                .ForMember(d => d.Injetado,
                            opt =>
                                opt.MapFrom(s => s.Compensacao));

            CreateMap<DadoGeracaoDistribuidaDto, ItemPropectoCobrancaDto>()
                .ForMember(d => d.NumeroInstalacao,
                            opt =>
                                opt.MapFrom(s => s.Instalacao))
                .ForMember(d => d.Injetado,
                            opt =>
                                opt.MapFrom(s => s.Compensacao));
        }
    }
}
