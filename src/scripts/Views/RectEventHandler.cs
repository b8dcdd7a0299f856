/*
 * Delegates for events carrying RectEventArgs or StringEventArgs.
 */
namespace TorvaTia
{
    public delegate void RectEventHandler(object sender, RectEventArgs re);
    public delegate void StringEventHandler(object sender, StringEventArgs se);
}
