/*
 * Stores a Pix charge location with its type, creation time, QR code text and image, and a view
 * link.
 */
namespace ElleTra.Domain.Entities;

public class LocationPix
{
    public int Id { get; set; }
    public string Location { get; set; }
    public string TipoCob { get; set; }
    public DateTime Criacao { get; set; }
    public string QRCodeTexto { get; set; }
    public string QRCodeBase64 { get; set; }
    public string LinkVisualizacao { get; set; }
    
    public virtual ICollection<TransacaoPix> TransacoesPix { get; set; } = [];

}
