// Stand-in for Unity's UnityEngine.Assertions namespace (imported by src, which calls none of its members).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
