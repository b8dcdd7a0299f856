/*
 * Waits for a manual log-in and routes on completion. An error goes to the log-in error view with
 * the manager's description, and a cancel slides the log-in view back in from the left. Any other
 * completion goes to the getting-account view, which then fetches account details. Nothing happens
 * until IsComplete is true and no transition is running.
 */
using UnityEngine;

using TorvaTia;
using ZalraDor;

namespace DraleVik
{
    public class LoggingInViewController : StatusViewControllerTabletop
    {
        IAccountManager accountManager;

        public LoggingInViewController(IView theView,
            IViewControllerFactoryTabletop theViewControllerFactory,
            IAccountManager accountManager)
            : base(theView, theViewControllerFactory)
        {
            this.accountManager = accountManager;
        }

        public override void Update()
        {
            base.Update();

            if (transition == GUIViewController.Transition.NONE)
            {
                if (accountManager.IsComplete)
                {
                    if (accountManager.IsError)
                    {
                        string message = "An error occurred when logging in.  " + accountManager.ErrorDescription;
                        nextViewController = viewControllerFactoryTabletop.CreateLogInErrorViewController(message);
                        nextViewController.StartTransitionInFromRight();
                        StartTransitionOutBeneath();
                    }
                    else if (accountManager.IsCancelled)
                    {
                        nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
                        nextViewController.StartTransitionInFromLeft();
                        StartTransitionOutBeneath();
                    }
                    else
                    {
                        // Any completion that is neither an error nor a cancel is treated as
                        // success here; IsLoggedIn is not checked until
                        // GettingAccountViewController runs.
                        SafeDebug.Log("In LoggingInView account is logged in.");
                        nextViewController = viewControllerFactoryTabletop.CreateGettingAccountViewController();
                        nextViewController.StartTransitionInFromRight();
                        StartTransitionOutBeneath();
                    }
                }
            }
        }
    }
}
