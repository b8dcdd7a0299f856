/*
 * Write-only switch for whether user interaction is enabled.
 */
namespace TorvaTia
{
    public interface IPoppedOverViewController
    {
        bool UserInteractionIsEnabled { set; }
    }
}
