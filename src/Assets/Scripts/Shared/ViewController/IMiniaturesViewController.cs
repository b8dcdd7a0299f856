/*
 * Combines IViewController and IPoppedOverViewController; declares no members of its own.
 */
namespace TorvaTia
{
	public interface IMiniaturesViewController : IViewController, IPoppedOverViewController
	{
	}
}
