using System.Collections.Generic;
using Kml.Utilities;

namespace Kml.Renderer
{
    ///<summary>
    /// Contains the information on how to render the lines, cue bar, ball and
    /// break of a single singer.
    ///</summary>
    public class SingerItem : IDirtyable
    {
        /// <summary>
        /// Holds exactly MaxLinesDisplayed slots created up front; timeline items write into a slot
        /// by LineIndex, which must be below this count.
        /// </summary>
        readonly DirtyList<LineItem> lines;

        ///<summary>
        /// The breaker ball in case this singer has to sing after a break.
        ///</summary>
        public Ball Ball { get; private set; }

        ///<summary>
        /// The general data about the break sequence.
        ///</summary>
        public Break Break { get; private set; }

        ///<summary>
        /// The container for the purple line of the screen.
        ///</summary>
        public CueBar CueBar { get; private set; }

        ///<summary>
        /// In duets, during the cue bar only the lines of one singer will lighten up at a time instead of all of them at once.
        ///</summary>
        public DirtyProperty<float> DuetBackgroundOpacity { get; private set; }

        ///<summary>
        /// Flag indicating if any child of this class was updated
        ///</summary>
        public bool IsDirty
        {
            get { return lines.IsDirty || CueBar.IsDirty || Ball.IsDirty || Break.IsDirty || DuetBackgroundOpacity.IsDirty; }
        }

        ///<summary>
        /// An immutable view of the collection of line items.
        ///</summary>
        public ReadOnlyDirtyList<LineItem> Lines
        {
            // Returns a read-only view of the same slots, so dirty state seen through it is the
            // live state.
            get { return lines.AsReadOnly(); }
        }

        ///<summary>
        /// Sets a limit on the number of lines that can appear at once on the screen.
        ///</summary>
        public int MaxLinesDisplayed { get; set; }

        #region Constructor
        /// <summary>
        /// Every sub-item starts fresh; Reset is not called here, so whatever dirty state the
        /// constructors leave behind remains.
        /// </summary>
        public SingerItem(int maxLinesDisplayed)
        {
            MaxLinesDisplayed = maxLinesDisplayed;
            lines = new DirtyList<LineItem>();
            for (int i = 0;i < maxLinesDisplayed;i++)
            {
                lines.Add(new LineItem());
            }
            CueBar = new CueBar();
            Ball = new Ball();
            Break = new Break();
            DuetBackgroundOpacity = new DirtyProperty<float>(0);
        }
        #endregion

        ///<summary>
        /// Make this instance clean. Useful to initialize or discard all the modifications since the last
        /// reset.
        ///</summary>
        public void Reset()
        {
            lines.Reset();
            CueBar.Reset();
            Ball.Reset();
            Break.Reset();
            DuetBackgroundOpacity.Reset();
        }

        public override string ToString()
        {
            return "{MaxLinesDisplayed: " + MaxLinesDisplayed +
                ", Lines.IsDirty: " + Lines.IsDirty +
                ", CueBar.IsDirty: " + CueBar.IsDirty + 
                " Ball.IsDirty: " + Ball.IsDirty + 
                ", Break.IsDirty" + Break.IsDirty +
                ", DuetBackgroundOpacity.IsDirty: " + DuetBackgroundOpacity.IsDirty +
                "}";
        }
    }
}
