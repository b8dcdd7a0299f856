/*
 * Stores the factory under its tabletop interface and also passes it to the base, so subclasses
 * can call the tabletop create methods.
 */
using TorvaTia;
using UnityEngine;

public class VisualOnlyViewControllerTabletop : VisualOnlyViewController {

	protected IViewControllerFactoryTabletop viewControllerFactoryTabletop;

	public VisualOnlyViewControllerTabletop(IViewControllerFactoryTabletop viewControllerFactoryTabletop) : base(viewControllerFactoryTabletop) {
		this.viewControllerFactoryTabletop = viewControllerFactoryTabletop;
	}

}
