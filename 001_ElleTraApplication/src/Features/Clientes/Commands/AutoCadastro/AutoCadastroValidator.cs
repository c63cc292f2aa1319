/*
 * Defines FluentValidation rules for AutoCadastroCommand. Required fields are a name of at least 5
 * characters, a CEP of at least 8, neighbourhood, number, street, municipality and birth date.
 * CPF/CNPJ and phone checks are delegated to Utilidades.
 */
using FluentValidation;
using MediatR;
using ElleTra.Shared.Wrapper;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models;

namespace ElleTra.Application.Features.Clientes.Commands.AutoCadastro
{
    public class AutoCadastroValidator: AbstractValidator<AutoCadastroCommand>
    {
        public AutoCadastroValidator()
        {
            RuleFor(x => x.Nome).NotEmpty().WithMessage("O Nome precisa ser informado")
                .MinimumLength(5).WithMessage("O Nome deve ter no mínimo 5 caracteres");

            // MinimumLength counts characters, so a masked "12345-678" (9 characters) passes as
            // well as "12345678".
            RuleFor(x => x.EndCep).NotEmpty().WithMessage("O CEP precisa ser informado")
                .MinimumLength(8).WithMessage("O CEP deve ter no mínimo 8 caracteres");

            RuleFor(x => x.EndBairro).NotEmpty().WithMessage("O Bairro precisa ser informado");

            RuleFor(x => x.EndNumero).NotEmpty().WithMessage("O Numero precisa ser informado");

            RuleFor(x => x.EndLogradouro).NotEmpty().WithMessage("O Endereço precisa ser informado");

            RuleFor(x => x.MunicipioId).NotNull().WithMessage("O Município deve ser informado");

            // The value is checked as given, with no digit stripping. Null fails, 11 characters go
            // to the CPF check, 14 to the CNPJ check, and anything else fails, so a masked
            // "123.456.789-09" (14 characters) is tested as a CNPJ.
            RuleFor(x => x.CpfCnpj).Custom((p, ctx) =>
            {
                if (p is null)
                    ctx.AddFailure("CPF inválido");
                else if (p.Length == 11)
                {
                    if (!Utilidades.ValidaCPF(p))
                        ctx.AddFailure("CPF inválido");
                }
                else if (p.Length == 14)
                {
                    if (!Utilidades.ValidaCNPJ(p))
                        ctx.AddFailure("CNPJ inválido");
                }
                else
                    ctx.AddFailure("CPF/CNPJ inválido");
            });


            // No NotEmpty rule comes first, so whether a null or empty phone passes depends
            // entirely on Utilidades.ValidarTelefone.
            RuleFor(x => x.TelefoneCelular).Custom((p, ctx) =>
            {
                if (!Utilidades.ValidarTelefone(p))
                    ctx.AddFailure("Número de celular inválido");
            });


            RuleFor(x => x.DataNascimento).NotNull().WithMessage("A Data de Nascimento deve ser informada");                  
        }
    }
}
