/*
 * Immutable record naming a session only by its Guid.
 */
namespace ElleTra.Application.Models.Requests.Identity;

public record LogoutTokenRequest(Guid SessaoId);
