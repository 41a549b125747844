using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Kml.Utilities;

namespace Kml.Renderer
{
    ///<summary>
    /// Contains the information on how to render a line of a song.
    ///</summary>
    public class LineItem : IDirtyable
    {
        #region Properties

        ///<summary>
        /// The index of the letter currently being highlighted.
        ///</summary>
        public DirtyProperty<int> CurrentLetterIndex { get; private set; }

        ///<summary>
        /// Partial tint of the lighted letter if it's in the middle of its fade animation.
        ///</summary>
        public DirtyProperty<float> CurrentLetterTint { get; private set; }

        ///<summary>
        /// Indicates whether the line is currently sung and should be animated to indicate it's the active line
        ///</summary>
        public DirtyProperty<bool> IsActive { get; private set; }

        #endregion

        #region IDirtyable

        ///<summary>
        /// Flag indicating if any child of this class was updated
        ///</summary>
        public bool IsDirty
        {
            get
            {
                // Text and the letter list are not tracked here; they change only together with
                // LineId and the syllable list, which are.
                return LineId.IsDirty || syllableItems.IsDirty || Opacity.IsDirty || CurrentLetterIndex.IsDirty ||
                       CurrentLetterTint.IsDirty || IsActive.IsDirty;
            }
        }

        #endregion

        ///<summary>
        /// An immutable view of the collection of letter items.
        ///</summary>
        public ReadOnlyCollection<LetterItem> Letters
        {
            // A new wrapper is created on every call, so callers indexing in a loop pay this cost
            // each time.
            get { return new ReadOnlyCollection<LetterItem>(letters); }
        }

        ///<summary>
        /// This value represents the line's transition sequence number. That is, the nth line 
        /// sung during a song. The LineId lets us identify which text should be displayed.
        ///</summary>
        public DirtyProperty<int> LineId { get; private set; }

        private DirtyList<SyllableItem> syllableItems;
        private List<LetterItem> letters;

        ///<summary>
        /// The opacity of the line. For instance if the opacity of the second
        /// LineItem is 0.5, it should be displayed as half transparent (half
        /// dark grey).
        ///</summary>
        public DirtyProperty<float> Opacity { get; private set; }

        ///<summary>
        /// An immutable view of the collection of syllable items.
        ///</summary>
        public ReadOnlyDirtyList<SyllableItem> Syllables
        {
            get { return syllableItems.AsReadOnly(); }
        }

        ///<summary>
        /// The Unicode-based text of this line (displayed lyrics)
        ///</summary>
        public String Text { get; private set; }

        #region Constructors
        public LineItem()
        {
            // -1 never matches a real line id, so the first Update on this slot always loads its
            // syllables.
            LineId = new DirtyProperty<int>(-1);
            Opacity = new DirtyProperty<float>(0.0f);
            CurrentLetterIndex = new DirtyProperty<int>(0);
            CurrentLetterTint = new DirtyProperty<float>(0.0f);
            // Starts with an empty syllable list so Text is "" and Letters is empty instead of
            // null before the first line is assigned.
            SetSyllableItems(new DirtyList<SyllableItem>());
            IsActive = new DirtyProperty<bool>(false);
        }
        #endregion

        ///<summary>
        /// Make this instance clean. Useful to initialize or discard all the modifications since the last
        /// reset.
        ///</summary>
        public void Reset()
        {
            LineId.Reset();
            syllableItems.Reset();
            Opacity.Reset();
            CurrentLetterIndex.Reset();
            CurrentLetterTint.Reset();
            IsActive.Reset();
        }

        public override string ToString()
        {
            return "{LineId: " + LineId.ToString() +
                   ", Opacity: " + Opacity.ToString() +
                   ", LetterCount: " + letters.Count +
                   ", Text: " + Text + "}";
        }

        /// <summary>
        /// Replaces the whole line content; Text and the flat letter list are rebuilt from the
        /// syllables, so their order follows syllable order.
        /// </summary>
        internal void SetSyllableItems(DirtyList<SyllableItem> items)
        {
            syllableItems = items;
            Text = syllableItems.Aggregate("", (current, item) => current + item.Text);

            // Letters are shared with the syllables, not copied, so tint changes made through
            // Letters show up in the syllables too.
            letters = new List<LetterItem>(Text.Length);
            foreach (var syllableItem in syllableItems)
            {
                letters.AddRange(syllableItem.LetterItems);
            }

            // One letter per character is expected; a mismatch would break index-based tinting
            // that walks Letters by text position.
            KmlDebug.AssertThrow<InvalidOperationException>(letters.Count == Text.Length,
                "The text length doesn't match the number of letters");
        }
    }
}
