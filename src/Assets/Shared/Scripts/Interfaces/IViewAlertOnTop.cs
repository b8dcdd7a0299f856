/// <summary>
/// Alert view initialised with a message and two button labels.
/// </summary>
public interface IViewAlertOnTop : IView
{
	void Init(IAlertOnTopViewController alertOnTopViewController, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, string message, string button0Text, string button1Text);
}
