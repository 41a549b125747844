/*
 * Tracks a break's completion ratio and opacity as change-tracked floats, both starting at 0.
 * IsDirty is true when either changed, and Reset clears both flags.
 */
using Kml.Utilities;

namespace Kml.Renderer
{
    public class Break : IDirtyable
    {
        public DirtyProperty<float> CompletionRatio { get; private set; }

        public bool IsDirty
        {
            get { return CompletionRatio.IsDirty || Opacity.IsDirty;  }
        }

        public DirtyProperty<float> Opacity { get; private set; }

        public Break()
        {
            CompletionRatio = new DirtyProperty<float>(0);
            Opacity = new DirtyProperty<float>(0);
        }

        public void Reset()
        {
            CompletionRatio.Reset();
            Opacity.Reset();
        }
    }
}
