/*
 * Shows a message; the bool says whether it can be dismissed permanently.
 */
namespace ZalraDor
{
    public interface INotificationDisplayer
    {
        void ShowMessage(string message, bool dismissablePermanently);
    }
}
