/*
 * Fetches the main OBB expansion file and checks whether it is present.
 */
namespace DraleVik
{
	public interface IGooglePlayDownloader
	{
		void FetchOBB();

		bool MainOBBFileIsPresent();
	}
}
