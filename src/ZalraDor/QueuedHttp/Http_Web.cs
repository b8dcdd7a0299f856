using UnityEngine;
using UnityEngine.Assertions;
using MiniJSON;

namespace ZalraDor
{
    /// <summary>
    /// Web platform override of supposed platform-independent HTTP methods.
    /// Uses a coroutine on behaviour.
    /// </summary>
    class Http_Web
    {
        /// <summary>
        /// Has no state or members, so construction has no effect.
        /// </summary>
        public Http_Web()
        {
        
        }

        
    }
}
