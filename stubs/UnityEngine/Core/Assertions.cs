// Stand-in for Unity's UnityEngine.Assertions namespace (imported by src; Assert.IsTrue logs a failed assertion as Unity does).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition) Debug.LogError("Assertion failed. Value was False");
        }
    }
}
