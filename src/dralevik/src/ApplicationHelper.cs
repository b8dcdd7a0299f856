using System;
using UnityEngine;
using TorvaTia;

namespace DraleVik
{
	public class ApplicationHelper : IApplicationHelper
	{
		/// <summary>
		/// Static, so the state is shared by every instance. OnBegin and OnEnd act only when the
		/// state actually changes, so repeated calls start or end no extra session and fire no
		/// extra event.
		/// </summary>
		private static bool isRunning = false;

		/**
		 * Called only by AppUnityComponent, not Java runtime.
		 * The game app has been brought back into focus, or started for the first time.
		 */
		public event Action Began;

        /**
         * Called only by AppUnityComponent, not Java runtime.
         * The app has been lost focus, put to sleep, or quit (formerly called 'OnBackground()').
         */
        public event Action Ended;

		public ApplicationHelper ()
		{
			Version = "notgotyet";
		}

        public string Version { get; private set; }

		public void OnBegin ()
		{
            if (!isRunning)
            {
                AnalyticsBridge.StartSession();

                if (Began != null)
                {
                    Began();
                }
            }

			isRunning = true;
		}

        public void OnEnd ()
        {
            if (isRunning)
            {
                AnalyticsBridge.EndSession();

                if (Ended != null)
                {
                    Ended();
                }
            }
            isRunning = false;
        }

		/// <summary>
		/// On a device, reads versionName from the running app's package info through the Android
		/// PackageManager. In the editor it uses a fixed marker instead.
		/// </summary>
		private void GetVersion() {
			if (Application.isEditor) {
				Version = "inEditor";
			} else {

				using(AndroidJavaClass ajc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
					AndroidJavaObject playerActivity = ajc.GetStatic<AndroidJavaObject> ("currentActivity");
					string packageName = playerActivity.Call<string> ("getPackageName");
					AndroidJavaObject packageManager = playerActivity.Call<AndroidJavaObject> ("getPackageManager");

					AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject> ("getPackageInfo", packageName, 0);
					this.Version = packageInfo.Get<string> ("versionName");
				}
			}
		}
	}
}
