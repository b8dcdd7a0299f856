/*
 * A view controller that adds nothing of its own; it only passes its factory to the base.
 */
using UnityEngine;
using TorvaTia; 
using ZalraDor;

public class RecoverSubscriptionsViewController : VisualOnlyViewController, IRecoverSubscriptionsViewController
{
	public RecoverSubscriptionsViewController(IViewControllerFactory vcf)
		: base(vcf)
	{
	}
}
