/// <summary>
/// Adds Update and LateUpdate hooks to the read-only controller info.
/// </summary>
public interface ITabletopControllerUpdater : ITabletopControllerInfo
{
	#region Methods
	void Update();
	void LateUpdate();
	#endregion
}
