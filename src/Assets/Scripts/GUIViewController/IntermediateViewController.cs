/*
 * Base for controllers that must draw their GUI at least once before starting work. OnGUI marks
 * the view as shown, and the next Update calls DoTaskOnceAfterGUIWasShown exactly one time.
 */
using UnityEngine;
using TorvaTia;

namespace TorvaTia
{
	public class IntermediateViewController : GUIViewController
	{
		private bool guiHasBeenShown;
		private bool taskHasBeenDone;

		public IntermediateViewController(IView theView, IViewControllerFactory viewControllerFactory) : base(theView, viewControllerFactory)
		{
			this.guiHasBeenShown = false;
			this.taskHasBeenDone = false;
		}

		public override IViewController OnGUI()
		{
			IViewController result = base.OnGUI();
			this.guiHasBeenShown = true;
			return result;
		}

		public override void Update()
		{
			base.Update();

			if (this.guiHasBeenShown
			    && !this.taskHasBeenDone)
			{
				// Set before the call, so no later frame runs the task again, whatever the task
				// does.
				this.taskHasBeenDone = true;
				this.DoTaskOnceAfterGUIWasShown();
			}
		}

		protected virtual void DoTaskOnceAfterGUIWasShown()
		{
			// By default, do nothing.
		}
	}
}
