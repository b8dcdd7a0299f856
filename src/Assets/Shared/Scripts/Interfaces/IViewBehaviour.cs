/// <summary>
/// Adds a getter to the set-only UserInteractionEnabled of IView.
/// </summary>
public interface IViewBehaviour : IView
{
	bool UserInteractionEnabled { get; set; }
}
