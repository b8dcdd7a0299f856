/*
 * Parameterless void delegate, shaped like the System.Threading ThreadStart callback.
 */
namespace LegacySystem
{
	public delegate void ThreadStart();
}
