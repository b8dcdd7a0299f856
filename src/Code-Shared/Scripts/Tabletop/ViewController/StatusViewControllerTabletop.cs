/*
 * Tabletop version of the status controller: it keeps the factory under its tabletop-specific
 * interface, so subclasses can reach tabletop factory methods, and also passes it to the base.
 */
using TorvaTia;

public class StatusViewControllerTabletop : DraleVik.StatusViewController
{
    #region Protected members
    protected IViewControllerFactoryTabletop viewControllerFactoryTabletop;
    #endregion

    #region Public constructors
    public StatusViewControllerTabletop(IView theView, IViewControllerFactoryTabletop theViewControllerFactory)
        : base(theView, theViewControllerFactory)
    {
        viewControllerFactoryTabletop = theViewControllerFactory;
    }
    #endregion
}
