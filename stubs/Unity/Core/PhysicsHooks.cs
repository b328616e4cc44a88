// Stand-in for the Unity engine (UnityEngine): the frame loop's hooks into Physics (WORLD implements StubStep/StubReset).
namespace UnityEngine
{
    public static partial class Physics
    {
        internal static void StubStepHook() { StubStep(); }
        internal static void StubResetHook() { StubReset(); }
        static partial void StubStep();
        static partial void StubReset();
    }
}
