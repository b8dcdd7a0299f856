/*
 * Downloads a URL's bytes in a coroutine with Unity's WWW class and reports either the bytes or an
 * error message through callbacks. DownloadBytesAsync stores the URL and callbacks in fields and
 * starts the coroutine, which reads them.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZalraDor
{
    public class StorageBehaviour_Unity : MonoBehaviour
    {

        // these are all used by DownloadBytes():
        Action<byte[]> onSucceeded;
        Action<string> onFailed;
        string url;

        // Use this for initialization
        void Start()
        {
        
        }
	
        // Update is called once per frame
        void Update()
        {
        
        }

        public void DownloadBytesAsync
            (
            String url,
            Action<byte[]> onSucceeded,
            Action<string> onFailed
            )
        {
            this.onSucceeded = onSucceeded;
            this.onFailed = onFailed;
            this.url = url;

            StartCoroutine(DownloadBytes());
        }

        IEnumerator DownloadBytes()
         {
             // A coroutine's code up to its first yield runs inside StartCoroutine, so these
             // copies and the URL are read before another DownloadBytesAsync call can overwrite
             // the fields.
             Action<byte[]> onSucceeded = this.onSucceeded;
             Action<string> onFailed = this.onFailed;
             WWW www = new WWW(url);
             yield return www;
    
             if( string.IsNullOrEmpty( www.error ) )
             {
                 onSucceeded( www.bytes );
             }
             else
             {
                 string errorDescription = "Download failed. " + www.error;
                 onFailed( errorDescription );
             }
         }
    
    }
}
