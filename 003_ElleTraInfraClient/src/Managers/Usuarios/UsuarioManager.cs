/*
 * Client-side gateway for user operations that builds each endpoint URL and hands it to the
 * inherited HTTP helpers. Because every call goes through the base class, this class keeps the
 * same failure wrapping and 401 logout handling. Routes that include an id are filled in with
 * SmartFormat, which replaces the {id} placeholder with the property of the same name on the
 * anonymous object.
 */
using Microsoft.AspNetCore.Components;
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Usuarios.Commands;
using ElleTra.Application.Features.Usuarios.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Usuarios
{

    public class UsuarioManager : HttpClientBaseManager, IUsuarioManager
    {
        public UsuarioManager(
            HttpClient httpClient,
            NavigationManager navigationManager,
            IToastNotification toast,
            IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {

        }
        public async Task<IResponse> ExcluirAsync(int id)
        {
            // Uses the same ObterPorId route as ObterAsync, so the HTTP verb alone tells the
            // server to delete rather than read.
            return await DeleteResponseAsync(UsuarioRoutes.ObterPorId.FormatSmart(new { id }));
        }

        public async Task<IResponse<UsuarioDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<UsuarioDto>(UsuarioRoutes.ObterPorId.FormatSmart(new { id }));
        }

        public async Task<IResponse<ListaPaginada<UsuarioDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            // The paging query is sent as a POST body, not as query-string parameters, and the
            // reply is read as a paged list of UsuarioDto.
            return await PostResponseAsync<ListaPaginada<UsuarioDto>>(UsuarioRoutes.Paginados, query);
        }

        public Task<IResponse<List<UsuarioDto>>> ObterTodosAsync()
        {
            throw new NotSupportedException();
        }

        public async Task<IResponse<int>> SalvarAsync(UsuarioDto model)
        {
            // Both insert and update go through this one POST, and the typed reply carries an int
            // produced by the server.
            return await PostResponseAsync<int>(UsuarioRoutes.Save, model);
        }

        public async Task<IResponse> VerificarSenhaAsync(VerificarSenhaCommand request)
        {
            // The password check returns no payload, so the outcome shows only in success or
            // failure and the messages.
            return await PostResponseAsync(UsuarioRoutes.VerificarSenha, request);
        }

        public async Task<IResponse> AlterarSenhaAsync(AlterarSenhaUsuarioCommand request)
        {
            return await PostResponseAsync(UsuarioRoutes.AlterarSenha, request);
        }
    }
}
