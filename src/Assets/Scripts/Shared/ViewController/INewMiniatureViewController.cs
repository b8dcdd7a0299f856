/*
 * Extends IViewController in TorvaTia without adding any members.
 */
namespace TorvaTia
{
	public interface INewMiniatureViewController : IViewController
	{
	}
}
