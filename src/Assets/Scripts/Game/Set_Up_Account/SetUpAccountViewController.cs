/*
 * A GUI view controller with no behaviour of its own; it passes null and an empty string for the
 * base constructor's remaining arguments.
 */
using TorvaTia;
using ZalraDor;

namespace DraleVik
{
	public class SetUpAccountViewController: GUIViewController, ISetUpAccountViewController
	{
		public SetUpAccountViewController(IView theView, IViewControllerFactory theViewControllerFactory)
			: base(theView, theViewControllerFactory, null, string.Empty)
		{
		}
	}
}
