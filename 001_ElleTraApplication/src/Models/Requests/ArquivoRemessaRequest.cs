/*
 * Positional record naming a remessa by id, with Teste defaulting to false.
 */
namespace ElleTra.Application.Models.Requests;

public record ArquivoRemessaRequest	(int RemessaId, bool Teste = false);
