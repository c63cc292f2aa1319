/*
 * One row of a ProspectoCobrancaDto's DadosFaturar list. The numeric figures are plain decimals
 * that default to zero.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

public class ItemPropectoCobrancaDto
{
    public string NomeCliente { get; set; } = null!;
    public string? NumeroInstalacao { get; set; }
    public decimal Consumo { get; set; }
    public decimal Injetado { get; set; }
    public decimal ValorUnitario { get; set; }
    public decimal Desconto { get; set; }
    public decimal SaldoAtual { get; set; }
    /// <summary>
    /// Starts empty, so a row with no entries has an empty list rather than null.
    /// </summary>
    public List<string> Problemas { get; set; } = new();
    public bool InstalacaoCadastrada { get; set; }
    public bool CriacaoLocal { get; set; }
    public ModoDadoGeracao Modo { get; set; }
}
