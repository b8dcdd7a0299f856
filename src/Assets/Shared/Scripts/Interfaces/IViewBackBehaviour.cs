/// <summary>
/// View behaviour that handles a back press through OnBackPressed.
/// </summary>
public interface IViewBackBehaviour : IViewBehaviour
{
	void OnBackPressed();
}
