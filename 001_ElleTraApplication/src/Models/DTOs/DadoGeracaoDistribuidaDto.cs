/*
 * Property-only record of one period's figures for an Instalacao. Month and year pairs are stored
 * as short, and the import supplies the ModoDadoGeracao enum.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

public class DadoGeracaoDistribuidaDto
{
    public string Instalacao { get; set; } = null!;
    public string Modalidade { get; set; } = null!;
    public short PeriodoMes { get; set; }
    public short PeriodoAno { get; set; }
    public short PeriodoUsoMes { get; set; }
    public short PeriodoUsoAno { get; set; }
    public decimal Quota { get; set; }
    public string PostoHorario { get; set; } = null!;
    public decimal SaldoAnterior { get; set; }
    public decimal SaldoExpirado { get; set; }
    public decimal Consumo { get; set; }
    public decimal Geracao { get; set; }
    public decimal Compensacao { get; set; }
    public decimal Tranferido { get; set; }
    public decimal Recebimento { get; set; }
    public decimal SaldoAtual { get; set; }
    /// <summary>
    /// Nullable, unlike the other decimal figures, so a missing unit value stays null instead of
    /// reading as zero.
    /// </summary>
    public decimal? ValorUnitarioKwh { get; set; }
    public decimal QuantidadeSaldoExpirar { get; set; }
    /// <summary>
    /// Both parts may be null independently.
    /// </summary>
    public short? QPeriodoMesSaldoExpirar { get; set; }
    public short? QPeriodoAnoSaldoExpirar { get; set; }
    public ModoDadoGeracao ModoDadoGeracao { get; set; }

}
