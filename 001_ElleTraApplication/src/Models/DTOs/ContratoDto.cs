/*
 * Flat property carrier with no logic. Each linked record appears as an Id plus a display name or
 * number held beside it, and the enum import supplies EstadoContrato and TipoContrato.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;
public class ContratoDto
{
    public int Id { get; set; }
    public int ClienteId { get; set; }
    public string ClienteNome { get; set; } = null!;
    public int InstalacaoId { get; set; }
    public string InstalacaoNumero { get; set; } = null!;
    public int CarteiraCobrancaId { get; set; }
    public string CarteiraCobrancaNome { get; set; } = null!;
    public int ConsorcioId { get; set; }
    public string ConsorcioNome { get; set; } = null!;
    public EstadoContrato Status { get; set; }
    public string? MotivoStatus { get; set; }
    public TipoContrato TipoContrato { get; set; }
    /// <summary>
    /// Calendar values use DateOnly with no time part. DataFim and DataRenovacao may be null, while
    /// DataInicio always holds a value, defaulting to DateOnly.MinValue if never set.
    /// </summary>
    public DateOnly DataInicio { get; set; }
    public DateOnly? DataFim { get; set; }
    public DateOnly? DataRenovacao { get; set; }
    public bool RenovacaoAutomatica { get; set; }
    public decimal ValorEntrada { get; set; }
    public int Parcelas { get; set; }
    public decimal ValorParcela { get; set; }
    public decimal Desconto { get; set; }
    public decimal ValorKwh { get; set; }
    public decimal ValorKwhConcessionaria { get; set; }
    public int CriadoPorUsuarioId { get; set; }
    public string CriadoPorUsuarioNome { get; set; } = null!;
}
