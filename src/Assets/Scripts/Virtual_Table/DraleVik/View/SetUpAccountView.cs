using TorvaTia;

/// <summary>
/// View for setting up an account.
/// </summary>
public class SetUpAccountView : GUIView, ISetUpAccountView, IView, IVisualOnlyView
{
}
