/*
 * Binds a client, an installation, a charge wallet and a consortium into one contract. The
 * contract also holds a status, dates, an entry amount, instalments, per-kWh pricing, the creating
 * user and an optional contract file. All four party ids and CriadoPorUsuarioId are non-nullable
 * ints, so every contract needs them.
 */
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Contrato : BaseEntity
{
    public virtual Cliente Cliente { get; set; }
    public int ClienteId { get; set; }

    public virtual Instalacao Instalacao { get; set; }
    public int InstalacaoId { get; set; }

    public virtual CarteiraCobranca CarteiraCobranca { get; set; }
    public int CarteiraCobrancaId { get; set; }

    public virtual Consorcio Consorcio { get; set; }
    public int ConsorcioId { get; set; }

    public EstadoContrato Status { get; set; }
    public string? MotivoStatus { get; set; }

    public TipoContrato TipoContrato { get; set; }

    public DateOnly DataInicio { get; set; }
    /// <summary>
    /// Only DataInicio is required. The end, renewal and first-instalment dates stay null until
    /// they are set.
    /// </summary>
    public DateOnly? DataFim { get; set; }
    public DateOnly? DataRenovacao { get; set; }
    public DateOnly? DataPrimeriaParcela { get; set; }

    public bool RenovacaoAutomatica { get; set; }
    public bool Assinado { get; set; }

    public decimal ValorEntrada { get; set; }
    public int Parcelas { get; set; }
    public decimal ValorParcela { get; set; }
    public decimal Desconto { get; set; }

    public decimal ValorKwh { get; set; }
    public decimal ValorKwhConcessionaria { get; set; }

    public int CriadoPorUsuarioId { get; set; }
    public virtual Usuario CriadoPorUsuario { get; set; }

    public int? ArquivoContratoId { get; set; }
    public virtual Arquivo? ArquivoContrato { get; set; }
    /// <summary>
    /// Pagamentos holds Recebimento records, and titles are listed separately.
    /// </summary>
    public virtual ICollection<Recebimento> Pagamentos { get; } = [];
    public virtual ICollection<Titulo> Titulos { get; } = [];
}
