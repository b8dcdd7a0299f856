/*
 * Scenarios screen contract; Init supplies its controller, GUI helpers, input wrapper, thumbnailed
 * scenario items and sprite cache.
 */
using TorvaTia;

public interface IViewScenarios : IViewBackBehaviour, IViewBehaviour, IView, IVisualOnlyView
{
	void Init(IScenariosViewController svc, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, ZalraDor.IInputWrapper inputWrapper, ZalraDor.IThumbnailedItemCollection<ScenariosItemUser> scenarios, ZalraDor.ISpriteCache spriteCache);
}
