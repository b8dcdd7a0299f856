using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZalraDor
{
    /// <summary>
    /// Empty component; Start and Update do nothing each frame.
    /// </summary>
    public class StorageBehaviour_Web : MonoBehaviour
    {


        // Use this for initialization
        void Start()
        {
        
        }
	
        // Update is called once per frame
        void Update()
        {
        
        }

    }
}
