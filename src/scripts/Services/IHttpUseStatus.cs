/*
 * Reports as a bool whether HTTP is currently in use.
 */
namespace TorvaTia
{
    public interface IHttpUseStatus
    {
        bool HttpInUse { get; }
    }
}
