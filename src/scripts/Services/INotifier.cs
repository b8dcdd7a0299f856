/*
 * Gives access to the INotificationDisplayer in use.
 */
namespace ZalraDor
{
    public interface INotifier
    {
        INotificationDisplayer NotificationDisplayer { get; }
    }
}
