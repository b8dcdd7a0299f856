/*
 * Screen width and height, and a settable sleep timeout.
 */
namespace ZalraDor
{
    public interface IScreenWrapper
    {
        int Height { get; }
        int SleepTimeout { get; set; }
        int Width { get; }
    }
}
