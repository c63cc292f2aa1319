/*
 * Id, Nome and a required int UfId; Nome starts null until set.
 */
namespace ElleTra.Application.Models.DTOs;
public class MunicipioDto
{
    public int Id { get; set; }
    public string Nome { get; set; } = null!;
    public int UfId { get; set; }
}
