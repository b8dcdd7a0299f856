/*
 * Scenario list actions: load or remove by asset ID, create new, and notice of a rename.
 */
using System;

public interface IScenariosViewController : IBackViewController, IViewController, IVisualOnlyViewController
{
	void OnLoadScenario(Guid assetID);
	void OnNewScenario();
	void OnRemoveScenario(Guid assetID);
	void OnRenamedScenario();
}
