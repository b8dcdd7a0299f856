/*
 * A map-edit popover interface in TorvaTia that adds no members.
 */
namespace TorvaTia
{
	public interface IEditMapInCollectionPopoverViewController : IEditItemInCollectionPopoverViewController
	{
	}
}
