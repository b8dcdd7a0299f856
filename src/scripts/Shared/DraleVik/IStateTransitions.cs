/*
 * Internal hook told when setting the username fails, with an error description.
 */
namespace DraleVik
{
	internal interface IStateTransitions
	{
		void OnSetUsernameFailed(string errorDescription);
	}
}
