/*
 * Shared base giving derived entities an integer Id and an Excluido flag.
 */
namespace ElleTra.Domain.Common;

public class BaseEntity
{
    public int Id { get; set; }
    public bool Excluido { get; set; }
}
