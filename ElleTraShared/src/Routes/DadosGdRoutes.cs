/*
 * Three relative API paths under api/dados-gd; Salvar is the bare base path.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class DadosGdRoutes
    {
        public const string Salvar = "api/dados-gd";
        public const string Paginados = "api/dados-gd/paginados";
        public const string ImportarGDCemig = "api/dados-gd/importar-cemig";
    }
}
