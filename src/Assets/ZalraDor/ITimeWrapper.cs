/*
 * Abstracts time as named millisecond intervals, cancelled by name, plus the current UTC time.
 */
using System;

namespace ZalraDor
{
    public interface ITimeWrapper
    {
        void Cancel(string name);
        void NewInterval(double milliseconds, string name, Action onElapsed);
        DateTime UTCNow();
    }
}
