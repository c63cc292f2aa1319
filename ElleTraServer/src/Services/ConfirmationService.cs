using System.Net.Mail;
using AutoMapper;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests;
using ElleTra.Shared.Wrapper;
using FluentValidation;

namespace ElleTra.Server.Services;

/// <summary>
/// Sends e-mail through System.Net.Mail into the pickup folder named by the setting
/// "Email:PickupDirectory" (relative to the content root); each message becomes an .eml file there.
/// </summary>
public class ConfirmationService(IValidator<SendMailModel> validator, IMapper mapper, IConfiguration configuration, IHostEnvironment environment) : IConfirmationService
{
    public async Task<IResponse> SendEmail(SendMailModel model)
    {
        var validacao = await validator.ValidateAsync(model);
        if (!validacao.IsValid)
            return await Response.FailAsync(validacao.Errors.Select(x => x.ErrorMessage).ToList());

        var pasta = Path.Combine(environment.ContentRootPath, configuration["Email:PickupDirectory"]);
        Directory.CreateDirectory(pasta);

        // EmailProfile's map fills To from the model as well.
        using var mensagem = mapper.Map<MailMessage>(model);

        using var smtp = new SmtpClient
        {
            DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
            PickupDirectoryLocation = pasta
        };
        await smtp.SendMailAsync(mensagem);

        return await Response.SuccessAsync();
    }
}
