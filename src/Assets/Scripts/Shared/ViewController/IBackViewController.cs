/// <summary>
/// Adds an OnBack handler to a visual-only view controller.
/// </summary>
public interface IBackViewController : IVisualOnlyViewController
{
	void OnBack();
}
