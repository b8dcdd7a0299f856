/*
 * Settings screen contract, initialised with its controller, GUI helpers and an ISettingsInfo.
 */
using UnityEngine;
using TorvaTia;

public interface IViewSettings : IViewBackBehaviour, IViewBehaviour, IView, IVisualOnlyView
{
	void Init(ISettingsViewController svc, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, ISettingsInfo settings);
}
