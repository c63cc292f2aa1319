/*
 * Declares a client service with one awaitable call, PlayFxOneTime, taking no arguments.
 */
namespace ElleTra.Infra.Client.Services.Sound;

public interface ISoundService : IClientService
{
    Task PlayFxOneTime();
}
