/*
 * Alert variant whose Init adds a Vector2 origin to the base alert arguments.
 */
using UnityEngine;

public interface IViewAlertProximal : IViewAlertOnTop
{
	void Init(IAlertOnTopViewController alertOnTopViewController, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, string message, string button0Text, string button1Text, Vector2 origin);
}
