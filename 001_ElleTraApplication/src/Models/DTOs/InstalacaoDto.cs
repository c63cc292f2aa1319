/*
 * Property-only carrier for one installation, with no logic. Linked records come as an Id beside a
 * name or code held alongside it, and Geradoras and Consumidoras hold ConsumidoraGeradoraDto
 * links. Most equipment and quota figures are nullable, so unknown values stay null rather than
 * zero.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

public class InstalacaoDto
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
    /// MunicipioId, CepId and UfId are nullable, while MunicipioNome and UfSigla are annotated
    /// non-null but still start as null until set.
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
    /// Both lists are nullable and start null, so callers must check before iterating.
    /// </summary>
    public List<ConsumidoraGeradoraDto>? Geradoras { get; set; }
    public List<ConsumidoraGeradoraDto>? Consumidoras { get; set; }
    public decimal? QuotaUtilizada { get; set; }
    public decimal? QuotaRestante { get; set; }
    public decimal? SaldoAtual { get; set; }
    public string? PeridoSaldo { get; set; }
    public int? GeracaoOferecia { get; set; }
    public decimal? GeracaoRestante { get; set; }
    /// <summary>
    /// Starts true on every new instance, so it reads as set unless explicitly changed to false.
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
