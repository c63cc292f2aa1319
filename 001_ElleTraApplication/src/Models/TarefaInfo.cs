/*
 * Record tying a task id to a user identifier and command.
 */
namespace ElleTra.Application.Models;

public record TarefaInfo(Guid TarefaId, string UserIdent, string Comando)
{
}
