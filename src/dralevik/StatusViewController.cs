/*
 * A plain GUI view controller over the given view; it passes null and an empty string for the
 * base's extra arguments.
 */
using TorvaTia;
using ZalraDor;

namespace DraleVik
{
	public class StatusViewController: GUIViewController
	{
		public StatusViewController(IView theView, IViewControllerFactory theViewControllerFactory)
			: base(theView, theViewControllerFactory, null, string.Empty)
		{
		}
	}
}
