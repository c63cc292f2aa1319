/*
 * Holds an access token, a refresh token and the user's image URL, all as strings.
 */
namespace ElleTra.Application.Models.Responses;

public class TokenResponse
{
    public string Token { get; set; }
    public string RefreshToken { get; set; }
    public string UserImageURL { get; set; }
}
