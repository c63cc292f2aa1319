/*
 * Immutable record pairing a user of generic type U with a token string.
 */
namespace ElleTra.Application.Models.Requests.Identity;

public record AddSessionRequest<U>(U User, string Token);
