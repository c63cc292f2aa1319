/*
 * Defines AutoMapper maps for files and for banks, where a bank's LogoBanco is carried as the
 * DTO's FileModel.
 */
using AutoMapper;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Mapping
{
    public class BancoProfile : Profile
    {
        public BancoProfile()
        {
            CreateMap<Arquivo, FileModel>()
                .ReverseMap(); ;

            CreateMap<Banco, BancoDto>()
                .ForMember(d => d.FileModel, mo => mo.MapFrom(s => s.LogoBanco))
                .ReverseMap()
                .ForMember(d => d.LogoBanco, mo => mo.Ignore());
        }
    }
}
