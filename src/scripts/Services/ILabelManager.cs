/*
 * Receives notice when a labelled object becomes visible or invisible.
 */
namespace ZalraDor
{
    public interface ILabelManager
    {
        void OnBecameVisible(ILabelledObject mini);
        void OnBecameInvisible(ILabelledObject mini);
    }
}
