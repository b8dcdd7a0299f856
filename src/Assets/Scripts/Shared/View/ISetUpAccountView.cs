/// <summary>
/// A view interface that adds nothing to IView.
/// </summary>
public interface ISetUpAccountView : IView
{
}
