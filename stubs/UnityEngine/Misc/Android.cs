// Stand-in for the Unity engine: Android Java bridge (declared only; never reached on this OS), Handheld.
using System;

namespace UnityEngine
{
#pragma warning disable CS8981
    public struct jvalue { public bool z; public sbyte b; public char c; public short s; public int i; public long j; public float f; public double d; public IntPtr l; }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new PlatformNotSupportedException("AndroidJavaObject: not on Android"); }
        protected AndroidJavaObject() { }
        public IntPtr GetRawObject() => IntPtr.Zero;
        public IntPtr GetRawClass() => IntPtr.Zero;
        public void Call(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public T Call<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public void CallStatic(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public T Get<T>(string fieldName) { throw new PlatformNotSupportedException(); }
        public T GetStatic<T>(string fieldName) { throw new PlatformNotSupportedException(); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new PlatformNotSupportedException("AndroidJavaClass: not on Android"); }
    }
    public class AndroidJavaProxy { public AndroidJavaProxy(string javaInterface) { } }

    public static class AndroidJNI
    {
        static Exception No() => new PlatformNotSupportedException("AndroidJNI: not on Android");
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => throw No();
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => throw No();
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => throw No();
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => throw No();
        public static IntPtr GetObjectClass(IntPtr obj) => throw No();
        public static string GetStringUTFChars(IntPtr str) => throw No();
        public static void DeleteLocalRef(IntPtr obj) => throw No();
        public static IntPtr FindClass(string name) => throw No();
        public static int AttachCurrentThread() => throw No();
        public static int DetachCurrentThread() => throw No();
    }
    public static class AndroidJNIHelper { public static jvalue[] CreateJNIArgArray(object[] args) => new jvalue[args?.Length ?? 0]; }

    public static class Handheld
    {
        public static void Vibrate() { }
        public static void PlayFullScreenMovie(string path) { }
        public static void SetActivityIndicatorStyle(int style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }
}
