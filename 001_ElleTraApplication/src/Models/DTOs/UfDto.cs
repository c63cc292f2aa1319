/*
 * Id, Sigla and Nome; both strings start null until set.
 */
namespace ElleTra.Application.Models.DTOs;
public class UfDto
{
    public int Id { get; set; }
    public string Sigla { get; set; } = null!;
    public string Nome { get; set; } = null!;

}
