// Stand-in for Newtonsoft.Json.Utilities.AotHelper (Unity's AOT build of Json.NET; absent from the NuGet package):
// an IL2CPP hint that keeps generic types; nothing to do on a JIT runtime.
namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureList<T>() { }

        public static void EnsureDictionary<TKey, TValue>() { }
    }
}
