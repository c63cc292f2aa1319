/*
 * Two relative API paths under api/arquivos; GetBytesById takes an {id} placeholder.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class ArquivosRoutes
    {
        public const string GetBytesById = "api/arquivos/{id}";
        public const string ProcessarArquivoFaturas = "api/arquivos/processar-faturas";
    }
}
