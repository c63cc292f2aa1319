/*
 * Validates a client DTO with FluentValidation. A name is required, a CPF/CNPJ is required unless
 * the current user holds a specific role, and phone numbers are checked only when filled in. The
 * current-user service is injected so that the role check runs at validation time.
 */
using FluentValidation;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Validations
{
    public class ClienteValidation : AbstractValidator<ClienteDto>
    {
        private readonly ICurrentUserService CurrentUserService;

        public ClienteValidation(ICurrentUserService currentUserService)
        {
            CurrentUserService = currentUserService;
            CriarRegras();
        }
        private void CriarRegras()
        {
            RuleFor(x => x.Nome)
                .NotEmpty().WithMessage("O nome do cliente deve ser informado");

            RuleFor(x => x.CpfCnpj).CustomAsync(async (c, d, ct) =>
            {
                // Users in the role may save a client with an empty CPF/CNPJ, while for everyone
                // else a null or empty value adds a failure; the format of a given value is not
                // checked here.
                if ((await CurrentUserService.GetUserPricipal()).IsInRole("Clientes.Cadastrar.SemCpfCnpj") == false &&
                    string.IsNullOrEmpty(c))
                {
                    d.AddFailure("O CPF/CNPJ deve ser informado.");
                }

            });

            RuleFor(x => x.TelefoneCelular).Custom((t, v) =>
            {
                // An empty or null number is accepted because the field is optional.
                if (!string.IsNullOrEmpty(t) && !Utilidades.ValidarCelular(t))
                {
                    v.AddFailure("Número de telefone celular inválido");
                }
            });

            RuleFor(x => x.TelefoneFixo).Custom((t, v) =>
            {
                if (!string.IsNullOrEmpty(t) && !Utilidades.ValidarTelefone(t))
                {
                    v.AddFailure("Número de telefone fixo inválido");
                }
            });

        }
    }
}
