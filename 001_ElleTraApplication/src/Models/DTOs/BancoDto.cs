/*
 * Carries a bank's name, site, numeric code, optional logo id and file, and a deleted flag.
 */
namespace ElleTra.Application.Models.DTOs;

public class BancoDto
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public string Site { get; set; }
    public int Codigo { get; set; }
    public int? LogoBancoId { get; set; }
    public FileModel FileModel { get; set; }
    public bool Excluido { get; set; }
}
