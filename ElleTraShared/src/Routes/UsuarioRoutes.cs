/*
 * Relative API paths under api/usuarios; ObterPorId alone carries a placeholder, {id}.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class UsuarioRoutes
    {
        public const string Paginados = "api/usuarios/paginados";
        public const string ObterPorId = "api/usuarios/{id}";
        public const string Save = "api/usuarios";
        public const string VerificarSenha = "api/usuarios/verificar-senha";
        public const string AlterarSenha = "api/usuarios/alterar-senha";
    }
}
