[assembly: Android.Runtime.ResourceDesigner("Cyrodor.FileSystem.Android.Implementation.Tests.Resource", IsApplication = true)]

namespace Cyrodor.FileSystem.Android.Implementation.Tests
{
    /// <summary>
    /// The apk's resources for these tests: Resources/raw/InitialData.xml beside the test assembly.
    /// </summary>
    public class Resource
    {
        public static class Raw
        {
            public const int InitialData = 0x7f0c0000;
        }
    }
}
