/*
 * Runs each task on a newly created thread rather than the thread pool. The second overload
 * captures its four arguments in a closure and passes them to the task on that thread.
 */
using System;
using System.Threading;
using TorvaTia;

public class BackgroundThread : IBackgroundThread
{
	public BackgroundThread ()
	{
	}

	public void Start (Action task) {
		var threadlet = new Thread (new ThreadStart (task));
		threadlet.Start ();
    }

    public void Start(Action<string, string, Action, Action<string>> task, string arg0, string arg1, Action successCallback, Action<string> errorCallback)
    {
        var threadlet = new Thread(new ThreadStart(new Action(() => {
            task(arg0, arg1, successCallback, errorCallback);
        })));
        threadlet.Start();
    }
}
