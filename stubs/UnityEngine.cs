// Stand-in for the Unity engine (UnityEngine): only the members the plug-in calls.
namespace UnityEngine
{
    public class MonoBehaviour { }

    public class Rigidbody
    {
        public float mass;
    }

    public class ConfigurableJoint
    {
        public Rigidbody connectedBody;
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
