/*
 * Records messages passed to DontShow, answers CanShow for a message, and Clear resets the record.
 */
namespace ZalraDor
{
    public interface IMessageDisplayPrefs
    {
        bool CanShow(string message);
        void Clear();
        void DontShow(string message);
    }
}
