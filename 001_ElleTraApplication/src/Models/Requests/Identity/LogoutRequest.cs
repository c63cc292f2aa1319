/*
 * Identifies a logout by user id string, session Guid and token.
 */
namespace ElleTra.Application.Models.Requests.Identity;

public class LogoutRequest
{
    public string UserId { get; set; }
    public Guid SessaoId { get; set; }
    public string Token { get; set; }
}
