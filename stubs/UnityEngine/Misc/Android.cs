// Stand-in for the Unity engine: Android Java bridge (declared only; never reached on this OS).
using System;

namespace UnityEngine
{
#pragma warning disable CS8981
    public struct jvalue { }

    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { }
        public IntPtr GetRawClass() => IntPtr.Zero;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// This throws here, while Unity on Android loads the named Java class.
        /// </summary>
        public AndroidJavaClass(string className) { throw new PlatformNotSupportedException("AndroidJavaClass: not on Android"); }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Each call below throws, while Unity on Android calls JNI.
        /// </summary>
        static Exception No() => new PlatformNotSupportedException("AndroidJNI: not on Android");
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => throw No();
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => throw No();
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => throw No();
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => throw No();
        public static IntPtr GetObjectClass(IntPtr obj) => throw No();
        public static string GetStringUTFChars(IntPtr str) => throw No();
        public static void DeleteLocalRef(IntPtr obj) => throw No();
    }
}
