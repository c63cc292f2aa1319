/*
 * Holds only a photovoltaic module's nominal power, as an int.
 */
namespace ElleTra.Domain.Entities;

public class ModuloFotovoltaico
{
    public int PotenciaNominal { get; set; }
}
