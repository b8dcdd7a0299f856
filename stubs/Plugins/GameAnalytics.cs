// Stand-in for the GameAnalytics Unity SDK (GA.API.Design.NewEvent): a design event is written to the log
// (Debug.Log) instead of being sent to the GameAnalytics service.
using UnityEngine;

public static class GA
{
	public static readonly GA_API API = new GA_API();
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
}

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		Debug.Log("GA design event: " + eventName);
	}
}
