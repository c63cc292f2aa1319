/*
 * Excludes a user by id via Excluido, then drops the cache entry keyed by the user's e-mail.
 */
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Commands;

internal partial class ExcluirUsuarioHandler
{
    public async Task<IResponse> Handle(ExcluirUsuarioCommand request, CancellationToken cancellationToken)
    {
        // FindAsync returns an already tracked entity before querying.
        var usuario = await repo.Usuarios.FindAsync([request.Id], cancellationToken);
        if (usuario == null)
        {
            return await Response.FailAsync("Usuário não encontrado.");
        }

        usuario.Excluido = true;
        await repo.SaveChangesAsync(cancellationToken);
        // Cleared only after a successful save.
        await cacheService.Remove($"get-usuario_{usuario.Email}");

        return await Response.SuccessAsync("Usuário excluído.");
    }
}
