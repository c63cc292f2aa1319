/*
 * Collaborator sign-up input validated by data annotations: name, a well-formed email and
 * SenhaHash are required, and the confirmation must equal SenhaHash. The user group and both cash
 * boxes are given as ids.
 */
using System.ComponentModel.DataAnnotations;

namespace ElleTra.Application.Models.Requests.Identity;

public class CadastroColabRequest
{
    [Required]
    public string Nome { get; set; }
    [Required, EmailAddress]
    public string Email { get; set; }
    [Required]
    public string SenhaHash { get; set; }
    [Required, Compare("SenhaHash")]
    public string SenhaHashConfirmacao { get; set; }
    public DateTime? DataNascimento { get; set; }
    public int GrupoUsuarioId { get; set; }
    public int? CaixaRecebimentoId { get; set; }
    public int? CaixaDestinoFechamentoId { get; set; }
}
