using System.Collections.Generic;
using Kml.Utilities;

namespace Kml.Renderer
{
    ///<summary>
    /// The frame contains all information needed to render a single
    /// display frame during playback of a song.
    ///</summary>
    public class Frame : IDirtyable
    {
        #region Fields

        readonly DirtyList<SingerItem> singers;

        #endregion

        #region Properties

        ///<summary>
        /// Opacity of the credits events at the beginning/end of a song.
        ///</summary>
        public DirtyProperty<float> CreditsOpacity { get; internal set; }

        ///<summary>
        /// The current timestamp of the song being played.
        ///</summary>
        public DirtyProperty<int> CurrentTime { get; internal set; }

        ///<summary>
        /// Opacity used when the song is a duet.
        ///</summary>
        public DirtyProperty<float> DuetOpacity { get; internal set; }

        #endregion

        #region IDirtyable

        ///<summary>
        /// Flag indicating if any child of this class was updated
        ///</summary>
        public bool IsDirty
        {
            get { return singers.IsDirty || CurrentTime.IsDirty || DuetOpacity.IsDirty || CreditsOpacity.IsDirty || TitlePageIsVisible.IsDirty; }
        }

        #endregion

        ///<summary>
        /// The maximum amount of text lines that can be displayed on screen at the same time per singer.
        ///</summary>
        public int MaxLinesDisplayedPerSinger { get; set; }

        ///<summary>
        /// The number of singers in the equation. Usually 1 or 2.
        ///</summary>
        public int NumberOfSingers { get; set; }

        ///<summary>
        /// An immutable view of the collection of singers.
        ///</summary>
        public ReadOnlyDirtyList<SingerItem> Singers
        {
            get { return singers.AsReadOnly(); }
        }

        ///<summary>
        /// Indicates whether the title card is visible at the beginning/end of a song.
        ///</summary>
        public DirtyProperty<bool> TitlePageIsVisible { get; internal set; }

        #region Constructor
        /// <summary>
        /// Builds one SingerItem per singer, each holding a fixed pool of
        /// maxLinesDisplayedPerSinger reusable line slots; a count of zero gives an empty list.
        /// </summary>
        public Frame(int numberOfSingers, int maxLinesDisplayedPerSinger)
        {
            NumberOfSingers = numberOfSingers;
            MaxLinesDisplayedPerSinger = maxLinesDisplayedPerSinger;

            singers = new DirtyList<SingerItem>();
            for (int i = 0;i < numberOfSingers;i++)
            {
                singers.Add(new SingerItem(maxLinesDisplayedPerSinger));
            }

            CurrentTime = new DirtyProperty<int>(-1);
            CreditsOpacity = new DirtyProperty<float>(0f);
            DuetOpacity = new DirtyProperty<float>(0.0f);
            TitlePageIsVisible = new DirtyProperty<bool>(false);

            // Reset runs last so that filling the lists and setting initial values does not leave
            // a new frame reporting itself as dirty.
            Reset();
        }
        #endregion

        #region Public methods

        ///<summary>
        /// Make this instance clean. Useful to initialize or discard all the modifications since the last
        /// reset.
        ///</summary>
        public void Reset()
        {
            singers.Reset();
            CurrentTime.Reset();
            DuetOpacity.Reset();
            CreditsOpacity.Reset();
            TitlePageIsVisible.Reset();
        }

        public override string ToString()
        {
            return string.Format("{{NumberOfSingers: {0}, MaxLinesDisplayedPerSinger: {1}}}",
                NumberOfSingers,
                MaxLinesDisplayedPerSinger
            );
        }
        #endregion
    }
}
