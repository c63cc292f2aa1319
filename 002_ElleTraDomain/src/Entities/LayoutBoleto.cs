/*
 * Keeps a boleto layout as one document definition text, identified by an id.
 */
namespace ElleTra.Domain.Entities;

public class LayoutBoleto
{
    public int Id { get; set; }
    public string DocumentDefinitionText { get; set; }
}
