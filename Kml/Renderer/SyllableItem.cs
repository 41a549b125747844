using System.Linq;
using Kml.Serialization;
using Kml.Utilities;

namespace Kml.Renderer
{
    ///<summary>
    /// Contains the information on how to render a syllable of a song.
    ///</summary>
    public class SyllableItem : IDirtyable
    {
        #region IDirtyable

        ///<summary>
        /// Flag indicating if any child of this class was updated
        ///</summary>
        public bool IsDirty
        {
            // Start time and duration never change after construction, so only letter tints can
            // make a syllable dirty.
            get { return LetterItems.IsDirty; }
        }
        #endregion

        #region Properties

        ///<summary>
        /// The time span over which the letters are displayed.
        ///</summary>
        public int Duration { get; private set; }

        ///<summary>
        /// The time at which the syllable should end displaying the lighted letters.
        ///</summary>
        public int EndTime
        {
            // For example, StartTime 1000 and Duration 600 give an EndTime of 1600.
            get { return StartTime + Duration; }
        }

        ///<summary>
        /// An immutable view of the collection of letter items.
        ///</summary>
        public ReadOnlyDirtyList<LetterItem> Letters
        {
            get { return new ReadOnlyDirtyList<LetterItem>(LetterItems); }
        }

        ///<summary>
        /// The time offset at which the syllable should start displaying.
        ///</summary>
        public int StartTime { get; private set; }

        ///<summary>
        /// The Unicode-based text of this syllable (displayed lyrics).
        ///</summary>
        public string Text
        {
            get
            {
                return LetterItems.Aggregate("", (current, item) => current + item.Letter.ToString());
            }
        }

        #endregion

        internal readonly DirtyList<LetterItem> LetterItems;

        #region Constructors
        public SyllableItem(KmlLyric lyric)
        {
            LetterItems = new DirtyList<LetterItem>();
            StartTime = lyric.Time;
            Duration = lyric.Duration;

            // One LetterItem per character; an empty lyric text yields a syllable with no letters.
            for (int i = 0;i < lyric.Text.Length;i++)
            {
                LetterItems.Add(GetNewLetterItem(lyric.Text, i));
            }

            // Adding letters marks the list dirty; resetting here makes a freshly built syllable
            // report clean.
            LetterItems.Reset();
        }
        #endregion

        ///<summary>
        /// Make this instance clean. Useful to initialize or discard all the modifications since the last
        /// reset.
        ///</summary>
        public void Reset()
        {
            LetterItems.Reset();
        }

        public override string ToString()
        {
            return "{StartTime: " + StartTime +
                ", Duration: " + Duration +
                ", LettersCount: " + Letters.Count +
                ", Text: " + Text + "}";
        }

        private LetterItem GetNewLetterItem(string text, int letterIndex)
        {
            var letter = text[letterIndex];

            // Integer division spreads letter start times evenly over the syllable: for Duration
            // 600 and "abc", the offsets are 0, 200 and 400, so the last letter starts before
            // EndTime.
            var letterOffset = (letterIndex * Duration) / text.Length;
            var timestamp = StartTime + letterOffset;

            return new LetterItem(letter, timestamp);
        }
    }
}
