/*
 * Holds one period's distributed generation figures for an installation: quota, balances,
 * consumption, generation, compensation and transfers. It also records how much balance will
 * expire and when.
 */
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class DadoGeracaoDistribuida : BaseEntity
{
    /// <summary>
    /// The installation is kept as raw text, with an optional link to a receiving Instalacao by id.
    /// </summary>
    public string Instalacao { get; set; }
    public int? InstalacaoRecedoraId { get; set; }
    public virtual Instalacao InstalacaoRecedora { get; set; }
    public string Modalidade { get; set; }
    /// <summary>
    /// The month and year appear as shorts for both the reference and usage periods, in addition to
    /// the DateOnly Periodo.
    /// </summary>
    public short PeriodoMes { get; set; }
    public short PeriodoAno { get; set; }
    public short PeriodoUsoMes { get; set; }
    public short PeriodoUsoAno { get; set; }
    public DateOnly Periodo { get; set; }
    public decimal? Quota { get; set; }
    public string PostoHorario { get; set; }
    public decimal? SaldoAnterior { get; set; }
    public decimal? SaldoExpirado { get; set; }
    public decimal? Consumo { get; set; }
    public decimal? Geracao { get; set; }
    public decimal? Compensacao { get; set; }
    public decimal? Tranferido { get; set; }
    public decimal? Recebimento { get; set; }
    public decimal? SaldoAtual { get; set; }
    public decimal? QuantidadeSaldoExpirar { get; set; }
    public short? QPeriodoMesSaldoExpirar { get; set; }
    public short? QPeriodoAnoSaldoExpirar { get; set; }
    public ModoDadoGeracao Modo { get; set; }
}
