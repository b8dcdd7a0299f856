/*
 * Waits on an automatic log-in and routes by the account manager's final state. An error, or a
 * completion without a log-in, goes to the log-in error view. A cancel, or an automatic attempt
 * that has stopped, goes to the log-in view, and success goes to the account view. Update does
 * nothing while a transition runs or while the automatic log-in is still in progress, and every
 * outcome writes a debug log line.
 */
using TorvaTia;
using ZalraDor;

public class LoggingInAutoViewController : DraleVik.StatusViewController 
{
    private IAccountManager accountManager;
    private IViewControllerFactoryTabletop viewControllerFactoryTabletop;

    public LoggingInAutoViewController(IView theView, IViewControllerFactoryTabletop theViewControllerFactory, IAccountManager accountManager)
        : base(theView, theViewControllerFactory)
    {
        this.accountManager = accountManager;
        this.viewControllerFactoryTabletop = theViewControllerFactory;
    }

    public override void Update()
    {
        base.Update();

        if (transition == GUIViewController.Transition.NONE)
        {
            if (accountManager.IsComplete)
            {
                // IsError is tested before IsCancelled and IsLoggedIn, so an error is reported
                // even if another flag is also set.
                if (accountManager.IsError)
                {
                    string message = "An error occurred when logging in.  " + accountManager.ErrorDescription;
                    SafeDebug.Log("In LoggingInAutoView error: " + accountManager.ErrorDescription);
                    nextViewController = viewControllerFactoryTabletop.CreateLogInErrorViewController(message);
                    nextViewController.StartTransitionInFromRight();
                    StartTransitionOutBeneath();
                }
                else if (accountManager.IsCancelled)
                {
                    SafeDebug.Log("In LoggingInAutoView account is cancelled.");
                    nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
                    nextViewController.StartTransitionInBeneath();
                    StartTransitionOutToRight();
                }
                else if (accountManager.IsLoggedIn)
                {
                    SafeDebug.Log("In LoggingInAutoView account is logged in.");
                    nextViewController = viewControllerFactoryTabletop.CreateAccountViewController(true);
                    nextViewController.StartTransitionInFromRight();
                    StartTransitionOutBeneath();
                }
                else
                {
                    // Completion with no error, no cancel and no log-in still counts as a failure,
                    // so the user sees an error rather than being left on this screen.
                    SafeDebug.Log("In LoggingInAutoView complete but no error, not cancelled, not logged in.");
                    nextViewController = viewControllerFactoryTabletop.CreateLogInErrorViewController("Automatic log in completed without logging in.");
                    nextViewController.StartTransitionInFromRight();
                    StartTransitionOutBeneath();
                }
            }
            else if (!accountManager.LoggingInAutomatically)
            {
                // Not complete and no longer automatic means there is no log-in for this screen to
                // wait on, so it falls back to the manual log-in view.
                SafeDebug.Log("In LoggingInAutoView not logging in automatically.");
                nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
                nextViewController.StartTransitionInBeneath();
                StartTransitionOutToRight();
            }
        } 
    }
}
