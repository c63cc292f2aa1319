/*
 * Immutable record pairing a numeric user id with a role name.
 */
namespace ElleTra.Application.Models.Requests.Identity;
public record ToggleRoleRequest(int UserId, string Role);
