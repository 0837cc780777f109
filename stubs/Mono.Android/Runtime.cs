// Stand-in for Android.Runtime of Mono.Android: the binding attributes, handle ownership, JavaCast and the
// JNI entry points the Android head names. No Java VM runs on the stand-in host, so JNI lookups fail.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null) return null;
            return instance as TResult ?? throw new InvalidCastException($"{instance.GetType().FullName} is not a {typeof(TResult).FullName}.");
        }
    }

    public struct JValue
    {
        public JValue(float value) { Value = value; }
        public JValue(int value) { Value = value; }
        public JValue(bool value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>The JNI bridge. The stand-in host has no Java VM: class lookups throw.</summary>
    public static class JNIEnv
    {
        public static IntPtr FindClass(string classname)
            => throw new InvalidOperationException($"No Java VM on the stand-in host: class {classname} cannot be found.");

        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string signature)
            => throw new InvalidOperationException($"No Java VM on the stand-in host: method {name} cannot be found.");

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parameters)
            => throw new InvalidOperationException("No Java VM on the stand-in host.");
    }

    public static class JNINativeWrapper
    {
        /// <summary>Calls from Java would arrive through this delegate; it is handed back as it is.</summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg ?? throw new ArgumentNullException(nameof(dlg));
    }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids of the stand-in are the compiled constants; nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}
