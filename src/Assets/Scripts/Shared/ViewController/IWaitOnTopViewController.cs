/// <summary>
/// A visual-only view controller interface that adds no members.
/// </summary>
public interface IWaitOnTopViewController : IVisualOnlyViewController
{
}
