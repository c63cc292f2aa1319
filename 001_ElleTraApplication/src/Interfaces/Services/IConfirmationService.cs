/*
 * Sends an e-mail built from a SendMailModel, answering with IResponse.
 */
using ElleTra.Application.Models.Requests;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Interfaces.Services;

public interface IConfirmationService
{
    Task<IResponse> SendEmail(SendMailModel model);
}
