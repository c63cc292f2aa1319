/*
 * Stores an inverter's maximum module count and maximum module power.
 */
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class Inversor : BaseEntity
{
    public int QuantidadeMaximaModulos { get; set; }

    public int PotenciaMaximaModulos { get; set; }
}
