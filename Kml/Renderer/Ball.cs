/*
 * Holds render state for one ball as six change-tracked properties, so a renderer can ask through
 * IsDirty whether anything changed since the last frame and then clear every flag with Reset.
 */
using Kml.Utilities;

namespace Kml.Renderer
{
    public class Ball : IDirtyable 
    {
        public bool IsDirty
        {
            get
            {
                // Dirty when any one of the six properties changed since the last Reset; a Set
                // with the value already held leaves a property clean.
                return Visible.IsDirty || SyllableFromIndex.IsDirty || LineFromIndex.IsDirty || SyllableToIndex.IsDirty || LineToIndex.IsDirty || PositionRatio.IsDirty;
            }
        }

        public DirtyProperty<int> LineFromIndex { get; private set; }
        public DirtyProperty<int> LineToIndex { get; private set; }
        public DirtyProperty<float> PositionRatio { get; private set; }
        public DirtyProperty<int> SyllableFromIndex { get; private set; }
        public DirtyProperty<int> SyllableToIndex { get; private set; }
        public DirtyProperty<bool> Visible { get; private set; }

        /// <summary>
        /// Starts hidden, with every index at -1 and the ratio at 0; none of these initial values
        /// counts as a change.
        /// </summary>
        public Ball()
        {
            Visible = new DirtyProperty<bool>(false);
            SyllableFromIndex = new DirtyProperty<int>(-1);
            LineFromIndex = new DirtyProperty<int>(-1);
            SyllableToIndex = new DirtyProperty<int>(-1);
            LineToIndex = new DirtyProperty<int>(-1);
            PositionRatio = new DirtyProperty<float>(0);
        }

        /// <summary>
        /// Clears the change flags only; the current values stay as they are.
        /// </summary>
        public void Reset()
        {
            Visible.Reset();
            SyllableFromIndex.Reset();
            LineFromIndex.Reset();
            SyllableToIndex.Reset();
            LineToIndex.Reset();
            PositionRatio.Reset();
        }
    }
}
