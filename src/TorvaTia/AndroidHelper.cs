/*
 * Sends the app to the background on Android by calling moveUnityAppToBack on Unity's current
 * activity through JNI.
 */
using UnityEngine;

namespace TorvaTia
{
	public class AndroidHelper : IAndroidHelper
	{
		public AndroidHelper ()
		{
		}

		public void MoveTaskToBack ()
		{
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");				  
			jo.Call ("moveUnityAppToBack");
		}
	}
}
