/*
 * A mini-edit popover interface in TorvaTia that adds no members.
 */
namespace TorvaTia
{
	public interface IEditMiniInCollectionPopoverViewController : IEditItemInCollectionPopoverViewController
	{
	}
}
