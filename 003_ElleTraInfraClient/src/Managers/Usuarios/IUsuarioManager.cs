using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Usuarios;

/// <summary>
/// User CRUD plus a password check.
/// </summary>
public interface IUsuarioManager : IBaseManager<UsuarioDto>
{
    /// <summary>
    /// Only success or failure comes back; no user data is returned.
    /// </summary>
    Task<IResponse> VerificarSenhaAsync(ElleTra.Application.Features.Usuarios.Commands.VerificarSenhaCommand request);
}
