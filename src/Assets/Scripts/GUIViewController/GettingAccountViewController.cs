/*
 * Waits for the account manager to finish fetching account details after a log-in. On success it
 * connects to multiplayer and moves to the account view; on failure it shows the log-in error view
 * with the manager's error text. The constructor starts the fetch, and Update polls the manager
 * every frame while no transition is running.
 */
using UnityEngine;

using TorvaTia;

namespace DraleVik
{
    public class GettingAccountViewController : GUIViewControllerTabletop
    {
        IAccountManager accountManager;
        IMultiplayerManager multiplayer;

        public GettingAccountViewController(IView theView,
            IViewControllerFactoryTabletop theViewControllerFactory,
            IAccountManager accountManager,
            IMultiplayerManager multiplayer)
            : base(theView, theViewControllerFactory)
        {
            this.accountManager = accountManager;
            this.multiplayer = multiplayer;
            ZalraDor.SafeDebug.Log("GettingAccountViewController()");
            // Account info is requested only when the manager reports its previous operation
            // complete; otherwise Update waits on whatever state the manager is already in.
            if (accountManager.IsComplete)
            {
                accountManager.GetAccountInfo();
            }
        }

        public override void Update()
        {
            base.Update();

            if (transition == GUIViewController.Transition.NONE)
            {
                // IsLoggedIn is tested before IsComplete, so a logged-in manager goes to success
                // even when it also reports complete.
                if (accountManager.IsLoggedIn)
                {
                    OnGetAccountSucceeded();
                }
                else if (accountManager.IsComplete)
                {
                    this.OnGetAccountFailed(accountManager.ErrorDescription);
                }
            }
        }

        private void OnGetAccountSucceeded()
        {
            // Multiplayer connects only on the success path, before the account view is built.
            multiplayer.Connect();

            nextViewController = viewControllerFactoryTabletop.CreateAccountViewController(true);
            nextViewController.StartTransitionInFromRight();
            StartTransitionOutBeneath();
        }

        private void OnGetAccountFailed(string errorDescription)
        {
            nextViewController = viewControllerFactoryTabletop.CreateLogInErrorViewController("An error occurred when getting your account.\n\n" + errorDescription);
            nextViewController.StartTransitionInFromRight();
            StartTransitionOutBeneath();
        }
    }
}
