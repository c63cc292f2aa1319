namespace ElleTra.Application.Mapping;

using AutoMapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;


public class ConfigProfile : Profile
{
    public ConfigProfile()
    {
        // Each image is split into a file name and a byte array; on the way back the handler sets
        // the images itself, so the keys stay the stored row's.
        CreateMap<Config, ConfigDto>()
            .ForMember(dest => dest.ImagemFundoNomeArquivo, opt => opt.MapFrom(src => src.ImagemFundo.Nome))
            .ForMember(dest => dest.ImagemFundoBytes, opt => opt.MapFrom(src => src.ImagemFundo.Bytes))
            .ForMember(d => d.LogoEmpresaNomeArquivo, o => o.MapFrom(s => s.LogoEmpresa.Nome))
            .ForMember(d => d.LogoEmpresaBytes, o => o.MapFrom(s => s.LogoEmpresa.Bytes))
            .ForMember(d => d.SeloEtiquetaNomeArquivo, o => o.MapFrom(s => s.SeloEtiqueta.Nome))
            .ForMember(d => d.SeloEtiquetaBytes, o => o.MapFrom(s => s.SeloEtiqueta.Bytes));

        CreateMap<ConfigDto, Config>()
            .ForMember(d => d.Id, o => o.Ignore())
            .ForMember(d => d.SeloEtiquetaId, o => o.Ignore())
            .ForMember(d => d.ImagemFundoId, o => o.Ignore())
            .ForMember(d => d.LogoEmpresaId, o => o.Ignore());
    }
}
