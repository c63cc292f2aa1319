/*
 * Generic immutable record wrapping a single user object of type T.
 */
namespace ElleTra.Application.Models.Requests.Identity;

public record UpdateUserRequest<T>(T User);
