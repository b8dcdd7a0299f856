/*
 * Extends the GUI view controller by also keeping the factory under its tabletop-specific
 * interface, so subclasses can create tabletop screens. Both constructors hand the same factory
 * object to the base as well.
 */
using UnityEngine;
using TorvaTia;

public class GUIViewControllerTabletop : GUIViewController
{
    protected IViewControllerFactoryTabletop viewControllerFactoryTabletop;

    public GUIViewControllerTabletop(IViewControllerFactoryTabletop viewControllerFactoryTabletop) : base(viewControllerFactoryTabletop)
    {
        this.viewControllerFactoryTabletop = viewControllerFactoryTabletop;
    }

    public GUIViewControllerTabletop(IView theView, IViewControllerFactoryTabletop viewControllerFactoryTabletop) : base(theView, viewControllerFactoryTabletop)
    {
        this.viewControllerFactoryTabletop = viewControllerFactoryTabletop;
    }
}
