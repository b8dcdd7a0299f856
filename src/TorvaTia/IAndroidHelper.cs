/*
 * Declares one Android-side call that takes no arguments and returns nothing.
 */
namespace TorvaTia
{
	public interface IAndroidHelper
	{
		void MoveTaskToBack();
	}
}
