/*
 * Links a consuming installation to a generating one, with a decimal quota, a plugged flag and an
 * excluded flag.
 */
namespace ElleTra.Domain.Entities;

public class ConsumidoraGeradora
{
    public int Id { get; set; }
    public int ConsumidoraId { get; set; }
    public virtual Instalacao Consumidora { get; set; }
    public int GeradoraId { get; set; }
    public virtual Instalacao Geradora { get; set; }
    public decimal Quota { get; set; }
    public bool Plugada { get; set; }
    public bool Excluido { get; set; }
}
