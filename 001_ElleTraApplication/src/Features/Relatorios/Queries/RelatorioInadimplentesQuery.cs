/*
 * Builds the data for a report of overdue debtors. It fetches the company configuration and logo
 * through the mediator and reads the signed-in user's name. It then queries unpaid titles due
 * within a date range and flattens each one into a row of six display strings. The configuration
 * must exist and have a logo, or the handler fails before it queries anything.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Extentions;
using ElleTra.Application.Features.Arquivos.Queries;
using ElleTra.Application.Features.Configs.Queries;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs.Relatorios;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Relatorios.Queries
{
    /// <summary>
    /// The date bounds are inclusive, and the Incluir flags decide which optional cells get values.
    /// </summary>
    public class RelatorioInadimplentesQuery : IRequest<IResponse<RelatorioInadinplentesDTO>>
    {
        public DateOnly DataInicio { get; set; }
        public DateOnly DataFim { get; set; }

        /// <summary>
        /// When false, the CPF/CNPJ cell of every row is an empty string, but the column stays in
        /// the layout.
        /// </summary>
        public bool IncluirCpfCnpj { get; set; }

        public bool IncluirTel { get; set; }
        public bool IncluirEmail { get; set; }

        public bool IncluirInstalacao { get; set; }
    }

    /// <summary>
    /// Builds on the shared base for the context, mapper, cache and logger. It adds the mediator to
    /// run sub-queries and the current-user service to put the user's name on the report.
    /// </summary>
    internal class RelatorioInadimplentesHandler : RepoMapperCacheHandler, IRequestHandler<RelatorioInadimplentesQuery, IResponse<RelatorioInadinplentesDTO>>
    {
        readonly ISender sender;
        readonly ICurrentUserService userService;
        public RelatorioInadimplentesHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<RepoMapperCacheHandler> logger,
            ISender sender,
            ICurrentUserService userService) : base(cacheService, mapper, repo, logger)
        {
            this.sender = sender;
            this.userService = userService;
        }

        /// <summary>
        /// Any exception, whether from the sub-queries or the database, is caught and returned as a
        /// failed response that carries only its message.
        /// </summary>
        public async Task<IResponse<RelatorioInadinplentesDTO>> Handle(RelatorioInadimplentesQuery request, CancellationToken cancellationToken)
        {

            var response = new Response<RelatorioInadinplentesDTO>();

            try
            {
                // The configuration and its logo are both required, and either one missing ends
                // the call with a message before any titles are read.
                var config = await sender.Send(new ObterConfigsQuery());

                if (config == null)
                    return await Response<RelatorioInadinplentesDTO>.FailAsync(["Configuração não encontrada"]);

                if (config.LogoEmpresa == null)
                    return await Response<RelatorioInadinplentesDTO>.FailAsync(["Logo da empresa não encontrada"]);
                var userPrincipal = await userService.GetUserPricipal();

                // This is null when the principal has no Name claim, which leaves Usuario null on
                // the report.
                var userName = userPrincipal.FindFirst(System.Security.Claims.ClaimTypes.Name)?.Value;

                var relatorio = new RelatorioInadinplentesDTO();

                // If loading the image fails, Logo stays unset and the report is still returned as
                // a success.
                var imageQuery = await sender.Send(new GetImageFileByIdQuery(config.LogoEmpresa.Id));
                if (imageQuery.Succeeded)
                {
                    // The bytes are prefixed as a PNG data URI so they can be embedded directly in
                    // the rendered report.
                    var base64 = "data:image/png;base64," + Convert.ToBase64String(imageQuery.Data.Bytes);
                    relatorio.Logo = base64;
                }
                relatorio.Titulo = "Relatório de Inadimplentes";
                relatorio.Empresa = config.RazaoSocial;

                relatorio.Descricao = "Relatório de Inadimplentes";
                // The date comes from the server's local clock.
                relatorio.Data = DateTime.Now.ToString("dd/MM/yyyy");

                relatorio.Usuario = userName;
                // Only the date range is echoed as a filter; the include flags are not listed.
                relatorio.Filtros = new List<string>
                {
                    "Data Início: " + request.DataInicio.ToString("dd/MM/yyyy"),
                    "Data Fim: " + request.DataFim.ToString("dd/MM/yyyy")
                };

                // Tamanhos and Titulos are positional and must stay six long, matching the six
                // cells of each row; only Nome takes the remaining width.
                relatorio.Colunas = new ColunasDTO
                {
                    Tamanhos = ["auto", "*", "auto", "auto", "auto", "auto"],
                    Titulos = ["Venc.", "Nome", "CPF/CNPJ", "Telefone", "Instalação", "Valor"]
                };

                // Keeps titles that are unpaid, due between the two dates inclusive, and either
                // open or written off without a manual write-off. A title due exactly on DataFim
                // is included, and a title with no due date fails the range test. Rows are sorted
                // newest due date first, and each row's cells follow the order of Titulos. For
                // example, a value of 150.5 is rendered with the current culture's currency
                // format.
                relatorio.Linhas = await repo.Titulos
                .AsNoTracking()
                .Include(x => x.Contrato)
                    .ThenInclude(X => X.Instalacao)
                .Include(x => x.Cliente)
                .Where(x => x.DataVencimento >= request.DataInicio
                && x.DataVencimento <= request.DataFim
                && x.Pago == false
                && (x.Estado == EstadoTitulo.EmAberto
                    || (x.Estado == EstadoTitulo.Baixado && x.BaixaManual == false))).OrderByDescending(x => x.DataVencimento)
                .Select(x => new string[]{
                    x.DataVencimento.HasValue? x.DataVencimento.Value.ToString("dd/MM/yyyy") : "",
                    x.Cliente.Nome,
                    request.IncluirCpfCnpj?x.Cliente.CpfCnpj.FormatarCpfCnpj() : "",
                    request.IncluirTel?x.Cliente.TelefoneCelular.FormatarTelefone() : "",
                    request.IncluirInstalacao? x.Contrato.Instalacao.NumeroInstalacao : "",
                    x.ValorTitulo!.Value.ToString("C")})
                .ToArrayAsync();

                return await Response<RelatorioInadinplentesDTO>.SuccessAsync(relatorio);

            }
            catch (Exception e)
            {

                return await Response<RelatorioInadinplentesDTO>.FailAsync([e.Message]);
            }


        }
    }

}
