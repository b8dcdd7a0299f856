/// <summary>
/// Adds two button-press handlers to a visual-only view controller.
/// </summary>
public interface IAlertOnTopViewController : IVisualOnlyViewController
{
	void OnButton0Pressed();
	void OnButton1Pressed();
}
