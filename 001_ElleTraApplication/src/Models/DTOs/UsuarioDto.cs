/*
 * Property-only carrier with no logic. Ativo starts true on each new instance, while SenhaHash,
 * NovaSenhaHash, DataNascimento, FotoUsuarioId and the Caixa ids may stay null.
 */
namespace ElleTra.Application.Models.DTOs;
public class UsuarioDto
{
    public int Id { get; set; }
    public string Nome { get; set; } = null!;
    public string Email { get; set; } = null!;
    public bool TrocarSenha { get; set; }
    public string? SenhaHash { get; set; }
    public string? NovaSenhaHash { get; set; }
    public DateOnly? DataNascimento { get; set; }
    public bool Excluido { get; set; }
    public bool Ativo { get; set; } = true;
    public int? CaixaRecebimentoId { get; set; }
    /// <summary>
    /// Annotated non-null even though CaixaRecebimentoId is nullable; it starts null until set.
    /// </summary>
    public string CaixaRecebimentoDescricao { get; set; } = null!;
    public int? CaixaDestinoFechamentoId { get; set; }
    public string? CaixaDestinoFechamentoDescricao { get; set; }
    public int GrupoUsuarioId { get; set; }
    public string GrupoUsuarioNome { get; set; } = null!;
    public int? FotoUsuarioId { get; set; }
}
