/*
 * Account view that Init sets up with its controller and GUI helpers.
 */
using ZalraDor;

public interface IViewAccount : IViewBackBehaviour
{
	void Init(IAccountViewController accountViewController, IGUIMaker guiMaker, IGUIUtils guiUtils);
}
