/*
 * Declares awaitable toast messages by severity plus a download notice; only ShowWarning also
 * accepts a list of messages.
 */
namespace ElleTra.Infra.Client.Services.Notifications;

public interface IToastNotification : IClientService
{
    Task ShowSuccess(string message);
    Task ShowError(string message);
    Task ShowWarning(string message);
    Task ShowWarning(List<string> messages);
    Task ShowInfo(string message);
    Task ShowDownloadCompleted(string message);
}
