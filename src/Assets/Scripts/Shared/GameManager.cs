/*
 * Declares a class with only an empty constructor and no state or behaviour.
 */
namespace TorvaTia
{
	public class GameManager
	{
		public GameManager()
		{
		}
	}
}
