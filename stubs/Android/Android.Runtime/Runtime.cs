// Stand-in for the Android platform (not Mono.Android): Android.Runtime, the Xamarin binding glue.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Base of every listener interface, so listeners can be disposed like their Java peers.
    /// </summary>
    public interface IJavaObject : IDisposable
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// <summary>
    /// Names the app's generated Resource class (for example "ZenroVik.Android.Resource"); the
    /// stand-in scans the loaded assemblies for it to map resource ids to names and files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}
