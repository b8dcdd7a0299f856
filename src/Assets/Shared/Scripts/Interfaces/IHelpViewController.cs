/// <summary>
/// View controller with one handler for each tutorial video topic, such as snap to grid or top-down
/// view.
/// </summary>
public interface IHelpViewController : IBackViewController, IViewController, IVisualOnlyViewController
{
	void OnShowAddAMiniatureToTheMapVideo();
	void OnShowChangingMapsVideo();
	void OnShowImportingAMapVideo();
	void OnShowImportingAMiniatureVideo();
	void OnShowRemoveAMiniatureFromTabletopVideo();
	void OnShowSnapToGridVideo();
	void OnShowTopDownViewVideo();
}
