using Kml.Utilities;

namespace Kml.Renderer
{
    public class CueBar : IDirtyable
    {
        public bool IsDirty
        {
            // True when any of the three changed since the last Reset; Reset clears the flags but
            // keeps the values.
            get { return LineIndex.IsDirty || PositionRatio.IsDirty || Visible.IsDirty;  }
        }

        public DirtyProperty<int> LineIndex { get; private set; }
        public DirtyProperty<float> PositionRatio { get; private set; }
        public DirtyProperty<bool> Visible { get; private set; }

        public CueBar()
        {
            LineIndex = new DirtyProperty<int>(0);
            PositionRatio = new DirtyProperty<float>(0);
            Visible = new DirtyProperty<bool>(false);
        }

        public void Reset()
        {
            LineIndex.Reset();
            PositionRatio.Reset();
            Visible.Reset();
        }
    }
}
