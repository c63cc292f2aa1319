/*
 * Starts a password reset by email. After validating the address it looks the customer up and
 * refuses a new request while the last token is under five minutes old. Otherwise it issues a
 * fresh Guid token valid for 30 minutes and emails a link built from BaseUrl and that token, with
 * a heading taken from RazaoSocial of the first Configs row. The token is saved only after
 * IConfirmationService reports a successful send. ResetarSenhaValidation holds the rules the
 * handler checks first.
 */
using AutoMapper;

using FluentValidation;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Clientes.Commands.ResetarSenha
{
    public class ResetarSenhaCommand : IRequest<IResponse>
    {
        public string Email { get; set; }
        /// <summary>
        /// BaseUrl is placed directly before "redefinir-senha/{token}", so it needs its trailing
        /// slash; e.g. a BaseUrl ending in "/app/" yields "/app/redefinir-senha/&lt;guid&gt;".
        /// </summary>
        public string BaseUrl { get; set; }
    }

    internal class ResetarSenhaHandler :
         RepoMapperCacheHandler,
         IRequestHandler<ResetarSenhaCommand, IResponse>
    {
        private readonly IValidator<ResetarSenhaCommand> _validator;
        private readonly IConfirmationService confirmationService;

        public ResetarSenhaHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            IValidator<ResetarSenhaCommand> validator,
            IConfirmationService confirmationService,
            ILogger<ResetarSenhaHandler> logger
            ) : base(cacheService, mapper, repo, logger)
        {
            _validator = validator;
            this.confirmationService = confirmationService;
        }
        public async Task<IResponse> Handle(ResetarSenhaCommand request, CancellationToken cancellationToken)
        {
            // Validation runs synchronously here, and any failure returns all messages together
            // before the lookup.
            var valRes = _validator.Validate(request);
            if (!valRes.IsValid)
            {
                return await Response
                    .FailAsync(valRes.Errors.Select(x => x.ErrorMessage).ToList());
            }
            var devoto = await repo
                .Clientes
                .FirstOrDefaultAsync(x => x.Email.Equals(request.Email));

            if (devoto == null)
            {
                return await Response.FailAsync("Nenhum devoto cadastrado com email: " + request.Email);


            }
            // validar se não foi realizado um reset a menos de 5 minutos
            // verificar o ResetSenhaToken e o ResetSenhaExpiracao
            if (devoto.ResetSenhaToken != null && devoto.ResetSenhaExpiracao  > DateTime.Now.AddMinutes(25))
            {
                // The wait is worked out from the 30-minute expiry. A token issued at 10:00
                // expires at 10:30. At 10:04 the check compares 10:30 > 10:29 and refuses; at
                // 10:06 it compares 10:30 > 10:31, which is false, so a new token replaces the old
                // one.
                return await Response.FailAsync("Já foi enviado um email para: " + request.Email + " com as instruções de redefinição de senha. Para requisitar outra redefinição você precisa aguardar no mínimo 5 minutos");
               
            }

            // The new Guid overwrites any earlier token, so older emailed links stop matching once
            // this change is saved.
            Guid token = Guid.NewGuid();
            devoto.ResetSenhaToken = token;
            // The 30 minutes here and the 25 in the check above together give the five-minute wait
            // between requests.
            devoto.ResetSenhaExpiracao = DateTimeOffset.Now.AddMinutes(30);
            
            // Only the first Configs row is read, and its RazaoSocial heads the email.
            var config = await repo.Configs.FirstOrDefaultAsync();
            // This is an interpolated verbatim string, so literal CSS braces are doubled and
            // quotes are written twice.
            var body = 
@$"<!DOCTYPE html>
<html>
<head>
    <title>Page Title</title>
    <link href=""https://cdn.jsdelivr.net/npm/bootstrap@5.3.3/dist/css/bootstrap.min.css"" rel=""stylesheet"" integrity=""sha384-QWTKZyjpPEjISv5WaRU9OFeRpok6YctnYmDr5pNlyT2bRjXh0JMhjY6hW+ALEwIH"" crossorigin=""anonymous"">
    <style type=""text/css"">
        body{{
            font-family: Verdana;
        }}
        .card-claro {{
            background: rgb(204, 204, 204);
        }}
    </style>
</head>
<body>
    <div class='container mt-5'>
        <div class=""row justify-content-center"">
            <div class=""col-sm-12 col-lg-6"">
                <h4 style=""text-align:center;"">{config.RazaoSocial}</h4>
                <h6 style=""text-align:center;"">Redefinição de senha</h6>
            </div>
            <div class=""row justify-content-center mt-4"">
                <div class=""col-sm-12 col-lg-6"">
                    <span>Olá {devoto.Nome}!</span><br />
                    <span>Foi solicitado uma redefinição de sua senha para acessar nossa Área do Devoto.</span><br />
                    <span>Clique no link abaixo para redefinir sua senha:</span>
                </div>
            </div>
            <div class=""row justify-content-center mt-4"">
                <div class=""col-sm-12 col-lg-6"">
                    <a class=""btn btn-success w-100"" href=""{request.BaseUrl}redefinir-senha/{token}"">Cadastrar nova senha</a>
                </div>
            </div>
        </div>
    </div>

    <script src=""https://cdn.jsdelivr.net/npm/bootstrap@5.3.3/dist/js/bootstrap.bundle.min.js"" integrity=""sha384-YvpcrYf0tY3lHB60NNkmXc5s9fDVZLESaAA55NDzOxhy9GkcIdslK1eN7N6jIeHz"" crossorigin=""anonymous""></script>
</body>
</html>";

            // Enviar e-mail com o token.

            var sendMailModel = new SendMailModel
            {
                Body = body,
                From = "confirmacao@mail.example",
                To = devoto.Email,
                Subject = "Redefinição de senha",
                IsHtmlMail = true,
            };
            // Sending comes before saving. A failed send returns the service's messages without
            // saving, so the new token is not persisted.
            var response = await confirmationService
                .SendEmail(sendMailModel);

            if (!response.Succeeded)
            {
                return await Response.FailAsync(response.Messages);
            }

            // Salva o token no banco de dados.
            await repo.SaveChangesAsync();

            return await Response.SuccessAsync();
        }
   
    }


    /// <summary>
    /// NotNull and NotEmpty give the same message for a missing Email, and the Custom rule hands
    /// format checking to Utilidades.ValidaEmail.
    /// </summary>
    public class ResetarSenhaValidation : AbstractValidator<ResetarSenhaCommand>
    {
        public ResetarSenhaValidation()
        {
            RuleFor(x => x.Email)
                .NotNull().WithMessage("O Email de recuperação deve ser informado")
                .NotEmpty().WithMessage("O Email de recuperação deve ser informado")
                .Custom((str, ctx) =>
                {
                    if (!Utilidades.ValidaEmail(str))
                    {
                        ctx.AddFailure("Email de recuperação inválido");
                    }
                })
                ;
        }
    }
}
