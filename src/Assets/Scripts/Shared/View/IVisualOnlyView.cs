/// <summary>
/// Views exposing Unity-style OnGUI, Update and LateUpdate methods for a caller to drive each
/// frame.
/// </summary>
public interface IVisualOnlyView
{
	void OnGUI();

	void Update();

	void LateUpdate();
}
