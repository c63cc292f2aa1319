using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Usuarios;

/// <summary>
/// User CRUD plus a password check and change.
/// </summary>
public interface IUsuarioManager : IBaseManager<UsuarioDto>
{
    /// <summary>
    /// Only success or failure comes back; no user data is returned.
    /// </summary>
    Task<IResponse> VerificarSenhaAsync(ElleTra.Application.Features.Usuarios.Commands.VerificarSenhaCommand request);
    /// <summary>
    /// Changes the signed-in user's password; both passwords go as hashes.
    /// </summary>
    Task<IResponse> AlterarSenhaAsync(ElleTra.Application.Features.Usuarios.Commands.AlterarSenhaUsuarioCommand request);
}
