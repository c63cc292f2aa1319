/*
 * Immutable record carrying an access token together with its refresh token.
 */
namespace ElleTra.Application.Models.Requests.Identity;

public record RefreshTokenRequest(string Token, string RefreshToken);
