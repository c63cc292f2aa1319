/*
 * Carries a notification about a task for a user: type code, progress, text, optional file bytes
 * with a name, and a callback.
 */
namespace ElleTra.Application.Models;

public class Notificacao
{
    public Guid TaskId { get; set; }
    public string User { get; set; }

    public char Tipo { get; set; }
    public double Progresso { get; set; }
    public string Texto { get; set; }
    public byte[] Dados { get; set; }
    public string NomeArquivo { get; set; }
    public Action<object> Action { get; set; }
}
