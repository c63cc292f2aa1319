/*
 * Client session with token, host and validity window, linked to Cliente. Ativa defaults to true,
 * so new sessions start active.
 */
namespace ElleTra.Domain.Entities;

public class SessaoCliente
{
    public int Id { get; set; }
    public string? Token { get; set; }
    public int DevotoId { get; set; }
    public virtual Cliente? Cliente { get; set; }
    public DateTime DataInicio { get; set; }
    public DateTime DataExpiracao { get; set; }
    public string? Host { get; set; }
    public bool Ativa { get; set; } = true;
    public bool Excluido { get; set; }
}
