/*
 * Shows app notifications as Radzen toasts. Each method builds one NotificationMessage with the
 * shared bottom-right fixed style and passes it to NotificationService.Notify. Because Notify is
 * called synchronously, each method returns an already-completed Task. Display time is either a
 * fixed value or is derived from the word count by GetDuration and capped at maxDuration.
 */
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.Infra.Client.Services.Notifications
{
    public class RadzenToastNotification : IToastNotification, IClientService
    {
        private readonly NotificationService notificationService;

        /// <summary>
        /// Default settings shared by the toasts: durations are in milliseconds, and baseDuraca is
        /// the per-word factor applied to 1000 ms.
        /// </summary>
        private bool closeOnClick = false;
        private double duration = 3000;
        private double maxDuration = 10000;
        private string style = "position: fixed; bottom: 10px; right: 10px; z-index: 9999;";
        private float baseDuraca = 0.7f;

        public RadzenToastNotification(NotificationService notificationService)
        {
            this.notificationService = notificationService;
        }

        public Task ShowDownloadCompleted(string message)
        {
            throw new NotSupportedException();
        }

        public Task ShowError(string message)
        {
            // Errors use the word-based duration, so longer messages stay on screen longer, up to
            // the cap.
            notificationService.Notify(new NotificationMessage
            {
                Severity = NotificationSeverity.Error,
                CloseOnClick = closeOnClick,
                Duration = GetDuration(message),
                Detail = message,
                Style = style
            });
            return Task.CompletedTask;
        }

        public Task ShowInfo(string message)
        {
            // Info toasts ignore message length and always use the fixed 3000 ms duration.
            notificationService.Notify(new NotificationMessage
            {
                Severity = NotificationSeverity.Info,
                CloseOnClick = closeOnClick,
                Duration = duration,
                Detail = message,
                Style = style
            });
            return Task.CompletedTask;
        }

        public Task ShowSuccess(string message)
        {
            notificationService.Notify(new NotificationMessage
            {
                Severity = NotificationSeverity.Success,
                CloseOnClick = closeOnClick,
                Duration = GetDuration(message),
                Detail = message,
                Style = style
            });
            return Task.CompletedTask;
        }

        public Task ShowWarning(string message)
        {
            //timeout deve ser calculado de acordo com a quantidade de palavras
            notificationService.Notify(new NotificationMessage
            {
                Severity = NotificationSeverity.Warning,
                CloseOnClick = true,
                Duration = GetDuration(message),
                Detail = message,
                Style = style
            });
            return Task.CompletedTask;
        }

        public Task ShowWarning(List<string> messages)
        {
            // Sends one separate toast per message, each timed by its own word count; an empty
            // list shows nothing.
            messages.ForEach(m =>
            {
                notificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Warning,
                    CloseOnClick = closeOnClick,
                    Duration = GetDuration(m),
                    Detail = m,
                    Style = style
                });
            });
            return Task.CompletedTask;
        }
        private double GetDuration(string message)
        {
            // Counts tokens split on single spaces. For example, "Sua sessão expirou e foi
            // desconectada." has 6 tokens, giving 6 × 1000 × 0.7 = 4200 ms. An empty string still
            // counts as 1 token, giving 700 ms.
            var d = (message.Split(new[] { ' ' }).Length * 1000) * baseDuraca;
            // From 15 words on, the raw value reaches 10500 or more and is capped at 10000 ms.
            if(d > maxDuration)
            {
                return maxDuration;
            }
            return d
            ;
        }
    }
}
