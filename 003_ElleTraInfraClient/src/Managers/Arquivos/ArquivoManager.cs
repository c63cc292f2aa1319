/*
 * Sends an invoice file to the API for processing. ProcessarArquivoFaturasAsync posts the
 * FileModel to the ArquivosRoutes.ProcessarArquivoFaturas route through the inherited
 * PostResponseAsync and returns the API's answer, which carries no data. The constructor only
 * hands its services to HttpClientBaseManager.
 */
using ElleTra.Application.Models;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Arquivos
{
    /// <summary>
    /// Client wrapper for file endpoints.
    /// </summary>
    public class ArquivoManager : HttpClientBaseManager, IArquivoManager
    {
        public ArquivoManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse> ProcessarArquivoFaturasAsync(FileModel arquivo)
        {
            // The file travels as JSON, its bytes in base64.
            return await PostResponseAsync(ArquivosRoutes.ProcessarArquivoFaturas, arquivo);
        }
    }
}
