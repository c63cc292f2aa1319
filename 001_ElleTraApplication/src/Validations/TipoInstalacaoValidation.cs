/*
 * Requires an installation type to have a non-empty description.
 */
using FluentValidation;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Validations
{
    public class TipoInstalacaoValidation : AbstractValidator<TipoInstalacaoDto>
    {
        public TipoInstalacaoValidation()
        {
            CriarRegras();
        }
        private void CriarRegras()
        {
            // WithMessage applies only to NotEmpty, so a null description also reports NotNull's
            // default message.
            RuleFor(x => x.Descricao).NotNull().NotEmpty().WithMessage("A descrição deve ser informada");
        }
    }
}
