/*
 * Loads scene index 1 once, after the loading view's GUI has been drawn at least one time, so the
 * loading screen is visible before the level load begins.
 */
using UnityEngine;

using TorvaTia;

namespace DraleVik
{
    public class LoadingViewController : GUIViewController
    {
        bool frameHasBeenShown;
        bool loadHasStarted;

        public LoadingViewController(IView theView, IViewControllerFactory theViewControllerFactory)
            : base(theView, theViewControllerFactory)
        {
            ZalraDor.SafeDebug.Log("LoadingViewController()");

            this.frameHasBeenShown = false;
            this.loadHasStarted = false;
        }

        public override IViewController OnGUI()
        {
            // Set before base.OnGUI, so the next Update sees it whatever the base returns.
            this.frameHasBeenShown = true;
            return base.OnGUI();
        }

        public override void Update()
        {
            base.Update();

            if (frameHasBeenShown
                && !loadHasStarted)
            {
                loadHasStarted = true;
                Application.LoadLevel(1);
            }
            
        }
    }
}
