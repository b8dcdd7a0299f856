/*
 * Delegate receiving a single string message.
 */
namespace DraleVik
{
	public delegate void UnityCallbackMessage(string message);
}
