/*
 * PIX charge record tied to a CarteiraCobranca and optionally to a client and Recebimento. It
 * keeps the transaction id, revision, location, status, amount, key and copy-and-paste payload.
 * Its non-nullable strings have no initializer, so they stay null until assigned.
 */
namespace ElleTra.Domain.Entities;

public class TransacaoPix
{
    public int Id { get; set; }
    public int CarteiraCobrancaId { get; set; }
    public virtual CarteiraCobranca CarteiraCobranca { get; set; }
    public int? ClienteId { get; set; }
    public virtual Cliente? Cliente { get; set; }
    public int? RecebimentoId { get; set; }
    public virtual Recebimento? Recebimento { get; set; }
    public DateTime Criacao { get; set; }
    public DateTime UltimaAlteracao { get; set; }
    public int Expiracao { get; set; }
    public string TxId { get; set; }
    public int Revisao { get; set; }
    public int LocationId { get; set; }
    public LocationPix Location { get; set; }
    public string Status { get; set; }
    public decimal Valor { get; set; }
    public string Chave { get; set; }
    public string EndToEndId { get; set; }
    public string? InfoPagador { get; set; }
    public string PixCopiaECola { get; set; }
}
