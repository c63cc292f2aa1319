/*
 * Plain carrier of get/set properties with no logic. Nome and Cnpj are declared non-nullable yet
 * start as null until assigned, while every representative and address field may stay null.
 */
namespace ElleTra.Application.Models.DTOs;
public class ConsorcioDto
{
    public int Id { get; set; }
    public string Nome { get; set; } = null!;
    public string Cnpj { get; set; } = null!;
    public string? CpfRepresentante { get; set; }
    public string? NomeRepresentante { get; set; }
    public string? RgRepresentante { get; set; }
    public string? EndRepresentante { get; set; }
    public string? EndLogradouro { get; set; }
    public string? EndNumero { get; set; }
    public string? EndComplemento { get; set; }
    public string? EndMunicipio { get; set; }
    public string? EndUF { get; set; }
    public string? EndCep { get; set; }
}
