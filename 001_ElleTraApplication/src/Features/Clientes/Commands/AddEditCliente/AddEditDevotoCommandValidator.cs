/*
 * Validates a ClienteDto by requiring a non-empty Nome. Both rules give the same message, and
 * NotEmpty already rejects null.
 */
using FluentValidation;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Features.Clientes.Commands.AddEditCliente
{
    public class AddEditDevotoCommandValidator : AbstractValidator<ClienteDto>
    {
        public AddEditDevotoCommandValidator()
        {
            RuleFor(x => x.Nome)
                .NotEmpty().WithMessage("O nome do cliente deve ser informado.")
                .NotNull().WithMessage("O nome do cliente deve ser informado.");
        }
    }
}
