/*
 * Defines an email message model and a FluentValidation validator that requires non-empty From,
 * To, Subject and Body, and checks both addresses with Utilidades.ValidaEmail.
 */
using FluentValidation;

namespace ElleTra.Application.Models.Requests;

public class SendMailModel
{
	public required string From { get; set; }
	public required string To { get; set; }
	public required string Subject { get; set; }
	public required string Body { get; set; }

	public bool IsHtmlMail { get; set; }
}


public class SendMailModelValidator : AbstractValidator<SendMailModel>
{
	public SendMailModelValidator()
	{
		RuleFor(x => x.From)
			.NotEmpty().WithMessage("Email origem não informado")
			.Custom((str, ctx) =>
			{
				// With FluentValidation's default cascade mode, this check still runs after
				// NotEmpty fails, so an empty address can report two failures.
				if (!Utilidades.ValidaEmail(str))
				{
					ctx.AddFailure("Email origem inválido");
				}
			});

		RuleFor(x => x.To)
			.NotEmpty().WithMessage("Email destino não informado")
			.Custom((str, ctx) =>
			{
				if (!Utilidades.ValidaEmail(str))
				{
					ctx.AddFailure("Email destino inválido");
				}
			});

		RuleFor(x => x.Subject)
			.NotEmpty().WithMessage("o assunto não foi informado");

		RuleFor(x => x.Body)
			.NotEmpty().WithMessage("o corpo não foi informado");
	}
}
