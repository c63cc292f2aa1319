/*
 * Holds company-wide settings: legal identity and address, site URL, a self-registration switch,
 * three images each given as id, file name and bytes, the text mode and usage-agreement text, and
 * a nullable Sicoob service status.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

public class ConfigDto
{
    public int Id { get; set; }
    public string Cnpj { get; set; }
    public string RazaoSocial { get; set; }
    public string InscricaoEstadual { get; set; }
    public string EndLogradouro { get; set; }
    public string EndNumero { get; set; }
    public string EndComplemento { get; set; }
    public string EndMunicipio { get; set; }
    public string EndUF { get; set; }
    public string EndCep { get; set; }
    public string SiteUrl { get; set; }

    /// <summary>
    /// Nullable, so an unset value stays distinct from an explicit false.
    /// </summary>
    public bool? PermitirAutoCadastroCliente { get; set; }

    public int? SeloEtiquetaId { get; set; }
    public string SeloEtiquetaNomeArquivo { get; set; }
    public byte[] SeloEtiquetaBytes { get; set; }

    public int? ImagemFundoId { get; set; }
    public string ImagemFundoNomeArquivo { get; set; }
    public byte[] ImagemFundoBytes { get; set; }

    public int? LogoEmpresaId { get; set; }
    public string LogoEmpresaNomeArquivo { get; set; }
    public byte[] LogoEmpresaBytes { get; set; }

    public ModoTexto ModoTexto { get; set; }
    public string TextoAcordoUso { get; set; }

    public bool? SicoobServiceRunning { get; set; }
}
