/*
 * Waiting overlay contract whose Init takes a controller, GUI helpers and a message.
 */
using TorvaTia;

public interface IViewWaitOnTop : IVisualOnlyView
{
	void Init(IVisualOnlyViewController visualOnlyViewController, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, string message);
}
