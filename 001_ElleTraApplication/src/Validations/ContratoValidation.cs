/*
 * Requires a contract DTO to reference a billing portfolio, an installation and a consortium, each
 * by an id greater than zero, with one message for each missing selection.
 */
using FluentValidation;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Validations
{
    public class ContratoValidation : AbstractValidator<ContratoDto>
    {
        public ContratoValidation()
        {
            RuleFor(p => p.CarteiraCobrancaId).GreaterThan(0).WithMessage("A carteira de cobrança deve ser selecionada");
            RuleFor(p => p.InstalacaoId).GreaterThan(0).WithMessage("A instalação deve ser selecionada");
            RuleFor(p => p.ConsorcioId).GreaterThan(0).WithMessage("A consórcio deve ser selecionado");
        }
    }
}
