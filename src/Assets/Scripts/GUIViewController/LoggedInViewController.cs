/*
 * Controls the logged-in screen. Back returns to the playing main view, which slides down into
 * place. Log Out signs the account manager out and then goes back to the log-in view, which slides
 * in beneath as this view leaves to the right. Both handlers added in the constructor are removed
 * in UnsubscribeFromAllEvents.
 */
using TorvaTia;
using System;

namespace DraleVik
{
    public class LoggedInViewController : GUIViewControllerTabletop
    {
        IAccountManager accountManager;
        ILoggedInView loggedInView;

        public LoggedInViewController(ILoggedInView theView,
            IViewControllerFactoryTabletop theViewControllerFactory,
            IAccountManager accountManager)
            : base(theView, theViewControllerFactory)
        {
            this.accountManager = accountManager;
            this.loggedInView = theView;

            loggedInView.BackEvent += OnBack;
            loggedInView.LogOutEvent += OnLogOut;
        }

        protected override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            this.loggedInView.BackEvent -= OnBack;
            this.loggedInView.LogOutEvent -= OnLogOut;
        }

        private void OnBack(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
            nextViewController.StartTransitionInBeneath();
            StartTransitionOutToBottom();
        }

        private void OnLogOut(object sender, EventArgs e)
        {
            // Log-out happens before the log-in view is created, so that view starts with the
            // manager already logged out.
            accountManager.LogOut();
            nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
            nextViewController.StartTransitionInBeneath();
            StartTransitionOutToRight();
        }
    }
}
