/*
 * System user with a password hash, refresh token, group, optional photo and two optional cash
 * accounts. It owns collections of sessions, remittances, returns, receipts, payments, contracts
 * and movements, all starting empty.
 */
using ElleTra.Domain.Enums;
using System.Diagnostics.CodeAnalysis;

namespace ElleTra.Domain.Entities;

public class Usuario
{
    public int Id { get; set; }
    public string Nome { get; set; } = null!;
    public string? Email { get; set; }
    public string SenhaHash { get; set; } = null!;
    /// <summary>
    /// RefreshToken and its expiration are separate nullable fields, and nothing here clears one
    /// when the other changes.
    /// </summary>
    public string? RefreshToken { get; set; }
    public DateTime? RefreshTokenExpiration { get; set; }
    public DateOnly? DataNascimento { get; set; } = null!;
    public int GrupoUsuarioId { get; set; }
    /// <summary>
    /// Ativo starts true and is independent of Excluido, so a user can be inactive without being
    /// deleted, or the reverse.
    /// </summary>
    public bool Ativo { get; set; } = true;
    public int? CaixaRecebimentoId { get; set; }
    public int? CaixaDestinoFechamentoId { get; set; }
    public bool Excluido { get; set; }

    public virtual Conta? CaixaRecebimento { get; set; }
    public virtual Conta? CaixaDestinoFechamento { get; set; }

    public virtual GrupoUsuario GrupoUsuario { get; set; }
    /// <summary>
    /// Suppresses the IDE1006 naming-style analyzer warning for the following property only.
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Estilos de Nomenclatura", Justification = "<Pendente>")]
    public int? FotoUsuarioId { get; set; }
    public virtual Arquivo? FotoUsuario { get; set; } = null!;

    public virtual ICollection<SessaoUsuario> SessaoUsuarios { get; } = [];
    public virtual ICollection<Remessa> RemessasEnviadas { get; } = [];
    public virtual ICollection<Retorno> Retornos { get; } = [];
    public virtual ICollection<Recebimento> Recebimentos { get; } = [];
    public virtual ICollection<Pagamento> Pagamentos { get; } = [];
    public virtual ICollection<Contrato> Contratos { get; } = [];
    public virtual ICollection<Movimentacao> Movimentacoes { get; } = [];
}
