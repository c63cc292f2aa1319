/*
 * Relative API paths under api/enderecos; the paged municipios path, unlike GetMunicipiosByUfId,
 * has no {ufId} segment.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class EnderecosRoutes
    {
        public const string GetEndByCep = "api/enderecos/cep/{cep}";
        public const string GetAllUfs = "api/enderecos/ufs";
        public const string GetMunicipiosByUfId = "api/enderecos/ufs/{ufId}/municipios";
        public const string GetMunicipiosByUfIdPagindados = "api/enderecos/municipios/paginados";
    }
}
