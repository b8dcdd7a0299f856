using UnityEngine;

using ZalraDor;


/// <summary>
/// MonoBehaviour for various debug functions.
/// </summary>
public class DebugBehaviour : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Passes the message to SafeDebug.LogToUser unchanged.
    /// </summary>
    private void OnDebugToUser(string message)
    {
        SafeDebug.LogToUser(message);
    }

}
