/*
 * Positional record whose only data is the boolean ImprimirRelatorio.
 */
namespace ElleTra.Application.Models.Requests;

public record FecharCaixaRequest(bool ImprimirRelatorio);
