/*
 * Void delegate taking one object argument, shaped like the System.Threading thread-start
 * callback.
 */
namespace LegacySystem
{
	public delegate void ParameterizedThreadStart(object target);
}
