/*
 * Tubs screen contract; Init takes its controller, an instructions message and GUI helpers.
 */
using TorvaTia;

public interface IViewTubs : IViewBackBehaviour, IViewBehaviour, IView, IVisualOnlyView
{
	void Init(ITubsViewController tubsViewController, string instructionsMessage, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils);
}
