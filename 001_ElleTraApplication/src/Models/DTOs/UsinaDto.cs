/*
 * Property-only carrier with the same shape as InstalacaoDto, except that it has no QuotaRestante
 * and its GeracaoRestante is a nullable int instead of a nullable decimal. Mapping between the two
 * has to convert or drop those values.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

public class UsinaDto
{
    public int Id { get; set; }
    public string NumeroInstalacao { get; set; } = null!;
    public int ClienteId { get; set; }
    public string ClienteNome { get; set; } = null!;
    public int TipoInstalacaoId { get; set; }
    public string TipoInstalacaoDescricao { get; set; } = null!;
    public TipoLigacaoPadrao TipoLigacaoPadrao { get; set; }
    public string EndLogradouro { get; set; } = null!;
    public string EndNumero { get; set; } = null!;
    public string? EndComplemento { get; set; }
    public string EndBairro { get; set; } = null!;
    public string EndCep { get; set; } = null!;
    /// <summary>
    /// Lookup ids are nullable, but the paired MunicipioNome and UfSigla are annotated non-null and
    /// still start null.
    /// </summary>
    public int? MunicipioId { get; set; }
    public int? CepId { get; set; }
    public string MunicipioNome { get; set; } = null!;
    public int? UfId { get; set; }
    public string UfSigla { get; set; } = null!;
    public bool Geradora { get; set; }
    public bool Consumidora { get; set; }
    public int? MediaConsumo { get; set; }
    /// <summary>
    /// Both lists start null rather than empty, so check before iterating.
    /// </summary>
    public List<ConsumidoraGeradoraDto>? Geradoras { get; set; }
    public List<ConsumidoraGeradoraDto>? Consumidoras { get; set; }
    public decimal? QuotaUtilizada { get; set; }
    public decimal? SaldoAtual { get; set; }
    public string? PeridoSaldo { get; set; }
    public int? GeracaoOferecia { get; set; }
    /// <summary>
    /// Nullable int, so a fractional remainder cannot be stored here.
    /// </summary>
    public int? GeracaoRestante { get; set; }
    /// <summary>
    /// Starts true on each new instance and stays so unless explicitly set false.
    /// </summary>
    public bool MesmoEnderecoCliente { get; set; } = true;
    public int? QuantidadeInversores { get; set; }
    public int? PotenciaIndividualInversores { get; set; }
    public int? QuantidadeMaximaModulosPorInversor { get; set; }
    public int? PotenciaMaximaModulosPorInversor { get; set; }
    public int? QuantidadeModulos { get; set; }
    public int? PotenciaIndividualModulos { get; set; }
    public bool? PossuiTelhado { get; set; }
}
