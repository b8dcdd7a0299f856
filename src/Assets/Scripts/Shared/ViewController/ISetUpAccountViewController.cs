/// <summary>
/// An IViewController with no members of its own.
/// </summary>
public interface ISetUpAccountViewController : IViewController
{
}
