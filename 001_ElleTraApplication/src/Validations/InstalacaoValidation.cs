/*
 * Validates an installation DTO: its number must be non-empty and its postal code must be exactly
 * eight characters.
 */
using FluentValidation;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Validations
{
    public class InstalacaoValidation : AbstractValidator<InstalacaoDto>
    {
        public InstalacaoValidation()
        {
            CriarRegras();
        }
        private void CriarRegras()
        {
            RuleFor(x => x.NumeroInstalacao)
                .NotEmpty().WithMessage("O número da instalação deve ser informado");
            // A CEP written with its hyphen has 9 characters and fails, so only the digits are
            // expected.
            RuleFor(x => x.EndCep)
                .Length(8).WithMessage("O CEP deve conter 8 digitos");
        }
    }
}
