/*
 * Animates one lyric line of one singer from its timecode. Outside the line's window, an Update
 * call does nothing. Inside it, the item loads its syllables into the singer's line slot at
 * LineIndex if that slot last showed a different Id. It then writes the break dots, cue bar, duet
 * banner and text state through the frame's dirty properties. Several items can share a slot or a
 * singer, so the slot's LineId and the singer's CueBar.LineIndex act as shared state between them.
 */
using System;
using System.Linq;
using Kml.Player.Interpolation;
using Kml.Renderer;
using Kml.Serialization;
using Kml.Utilities;

namespace Kml.Player
{
    ///<summary>
    /// This class describes a line in the timeline.
    ///</summary>
    public class TimelineItem
    {
        #region Constants

        /// <summary>
        /// Length of the break dots' fade-in and of the duet banner's fades, added to or subtracted
        /// from timecode values.
        /// </summary>
        const int FadeDurationMs = 500;

        #endregion

        #region Properties

        ///<summary>
        /// Sequence number of the line sung during a song.
        ///</summary>
        public int Id { get; private set; }

        ///<summary>
        /// A number indicating which text line to update.
        ///</summary>
        public int LineIndex { get; private set; }

        ///<summary>
        /// A number indicating which singer to render.
        ///</summary>
        public int SingerIndex { get; private set; }

        ///<summary>
        /// The timecode of the line indicates when the line should start to lighten up
        /// and when the animation to highlight the line should start, etc.
        ///</summary>
        public Timecode Timecode { get; private set; }

        #endregion

        /// <summary>
        /// Read here only for IsDuet, which selects the break and duet behavior.
        /// </summary>
        readonly KmlPlayer kmlPlayer;

        #region Constructor

        /// <summary>
        /// line must be non-null, because its Lyrics are read right away. One SyllableItem is built
        /// per lyric, and each spreads its letters' timestamps across the lyric's duration.
        /// </summary>
        public TimelineItem(
            KmlPlayer kmlPlayer, int id, int singerIndex, int lineIndex, Timecode timecode, KmlLine line)
        {
            this.kmlPlayer = kmlPlayer;
            Id = id;
            SingerIndex = singerIndex;
            LineIndex = lineIndex;
            Timecode = timecode;
            Line = line;

            foreach (var lyric in Line.Lyrics)
            {
                syllableItems.Add(new SyllableItem(lyric));
            }
        }
        #endregion

        /// <summary>
        /// Half-open window: with StartTime 2000 and EndTime 9000, 2000 is accepted and 9000 is
        /// not.
        /// </summary>
        public bool CanUpdate(int timestamp)
        {
            return timestamp >= Timecode.StartTime && timestamp < Timecode.EndTime;
        }

        public override string ToString()
        {
            return "{Id: " + Id +
                   ", LineIndex: " + LineIndex +
                   ", SingerIndex: " + SingerIndex +
                   ", TimeCode: " + Timecode + "}";
        }

        /// <summary>
        /// Returns false and leaves the frame untouched outside the window; otherwise it applies
        /// every update and returns true. SingerIndex and LineIndex must lie within the frame's
        /// singers and that singer's line slots.
        /// </summary>
        public bool Update(Frame frame, int timestamp)
        {
            if (!CanUpdate(timestamp))
            {
                return false;
            }

            var singer = frame.Singers[SingerIndex];
            var line = singer.Lines[LineIndex];

            // update the text only if the line changed at this line index
            if (line.LineId.Value != Id)
            {
                // Swapping syllables rebuilds the slot's text and letter list, so it is done only
                // when another item held the slot rather than on every frame.
                line.LineId.Set(Id);
                line.SetSyllableItems(new DirtyList<SyllableItem>(syllableItems));
            }

            // the break logic should only be executed for the first line of each singer
            if (LineIndex == 0)
            {
                UpdateBreak(timestamp, singer);
            }

            // Must run before UpdateCueBar, which acts only when the cue bar's LineIndex matches
            // this item's; if several items claim it in one frame, the last one updated wins.
            SetCueBarLineIndex(timestamp, singer);

            // the cue bar opacity must be updated for every line of both singers
            UpdateCueBar(timestamp, singer);

            // used in duets
            if (kmlPlayer.IsDuet)
            {
                UpdateDuet(timestamp, singer);
            }

            // and at last update the text
            UpdateText(timestamp, line);

            return true;
        }

        public void Validate()
        {
            KmlDebug.AssertThrow<InvalidOperationException>(Line != null, "Line cannot be null");
            KmlDebug.AssertThrow<InvalidOperationException>(Timecode != null, "Timecode cannot be null");

            // Timecode.Validate runs only when a Timecode is set.
            if (Timecode != null)
            {
                Timecode.Validate();
            }
        }

        /// <summary>
        /// Source line, read only by the constructor and Validate.
        /// </summary>
        KmlLine Line { get; set; }

        /// <summary>
        /// Counts the leading letters whose TimeStamp is at or before the timestamp and subtracts
        /// one, which gives the last letter that has started. For example, letters at 1000, 1100
        /// and 1200 with timestamp 1150 give index 1. TakeWhile stops at the first later letter, so
        /// stamps are expected in rising order, and the first letter must start by the time
        /// coloring does or the assertion fires.
        /// </summary>
        static int GetCurrentLetter(LineItem line, int timestamp)
        {
            var currentLetterIndex = (line.Letters.TakeWhile(letterItem => timestamp >= letterItem.TimeStamp)).Count() - 1;

            KmlDebug.AssertThrow<InvalidOperationException>(currentLetterIndex >= 0,
                "The current cannot be lower than 0.");
            return currentLetterIndex;
        }

        /// <summary>
        /// Chooses the current letter's window and interpolates the timestamp within it. The window
        /// runs from the letter's own stamp to the next letter's stamp, or to LineColoringEndTime
        /// for the last letter. With stamps 1000, 1100 and 1200, letter 1 uses 1100 to 1200 and
        /// letter 2 uses 1200 to the coloring end.
        /// </summary>
        float GetCurrentLetterTint(LineItem line, int currentLetterIndex, int timestamp)
        {
            // An index before the first letter means nothing is lit yet, and an index past the end
            // means the letter is fully lit.
            if (currentLetterIndex < 0)
            {
                return 0f;
            }

            if (currentLetterIndex >= line.Letters.Count)
            {
                return 1f;
            }

            var startTime = line.Letters[currentLetterIndex].TimeStamp;
            var endTime = Timecode.LineColoringEndTime;
            if (currentLetterIndex < line.Letters.Count - 1)
            {
                endTime = line.Letters[currentLetterIndex + 1].TimeStamp;
            }

            return Linear.Instance.Compute(startTime, endTime, timestamp);
        }

        /// <summary>
        /// Claims the singer's single cue bar for this line while the cue bar phase runs; outside
        /// that phase the index is left as it is.
        /// </summary>
        void SetCueBarLineIndex(int timestamp, SingerItem singer)
        {
            if (Timecode.HasCueBar && timestamp >= Timecode.CueBarStartTime && timestamp < Timecode.CueBarEndTime)
            {
                singer.CueBar.LineIndex.Set(LineIndex);
            }
        }

        /// <summary>
        /// Letters before the index get full tint, letters after it get none, and the indexed
        /// letter gets the partial tint. Index 0 with tint 0 clears the line, and the last index
        /// with tint 1 fills it; with no letters the loop does nothing.
        /// </summary>
        static void SetCurrentLetterIndexAndTint(LineItem line, int currentLetterIndex, float currentTint)
        {
            line.CurrentLetterIndex.Set(currentLetterIndex);
            line.CurrentLetterTint.Set(currentTint);

            for (int i = 0; i < line.Letters.Count; i++)
            {
                var letter = line.Letters[i];

                if (i < currentLetterIndex)
                {
                    letter.Tint.Set(1.0f);
                }
                else if (i > currentLetterIndex)
                {
                    letter.Tint.Set(0.0f);
                }
                else
                {
                    letter.Tint.Set(currentTint);
                }
            }
        }

        /// <summary>
        /// Solo breaks run in three phases: the dots fade in over FadeDurationMs, then stay opaque
        /// while CompletionRatio advances until coloring starts, then fade out until the break
        /// ends. For a break at 2000 lasting 6000 with coloring at 7000, the phases are 2000 to
        /// 2500, 2500 to 7000 and 7000 to 8000.
        /// </summary>
        void UpdateBreak(int timestamp, SingerItem singer)
        {
            if (!kmlPlayer.IsDuet)
            {
                // fade out glowing dots
                if (Timecode.HasBreak && (timestamp >= Timecode.BreakStartTime && timestamp < Timecode.BreakEndTime))
                {
                    var breakFadeInEndTime = Timecode.BreakStartTime + FadeDurationMs;
                    var breakFadeOutStartTime = Timecode.LineColoringStartTime;

                    if (timestamp < breakFadeInEndTime)
                    {
                        singer.Break.Opacity.Set(
                            Linear.Instance.Compute(Timecode.BreakStartTime, breakFadeInEndTime, timestamp));
                        singer.Break.CompletionRatio.Set(0.0f);
                    }
                    else if (timestamp < breakFadeOutStartTime)
                    {
                        singer.Break.Opacity.Set(1.0f);
                        singer.Break.CompletionRatio.Set(
                            Linear.Instance.Compute(breakFadeInEndTime, breakFadeOutStartTime, timestamp));
                    }
                    else
                    {
                        singer.Break.Opacity.Set(1.0f - Linear.Instance.Compute(breakFadeOutStartTime, Timecode.BreakEndTime, timestamp));
                        singer.Break.CompletionRatio.Set(1.0f);
                    }
                }
                else
                {
                    // Outside the break, the dots are hidden and reset on every update of the
                    // singer's first slot.
                    singer.Break.Opacity.Set(0.0f);
                    singer.Break.CompletionRatio.Set(0.0f);
                }
            }
            else
            // in duets, the glowing dots stay visible during the whole duration of the break
            {
                // Only CompletionRatio is written in duets; outside the break it stays at 1.
                if (Timecode.HasBreak && (timestamp >= Timecode.BreakStartTime && timestamp < Timecode.BreakEndTime))
                {
                    singer.Break.CompletionRatio.Set(
                        Linear.Instance.Compute(Timecode.BreakStartTime, Timecode.BreakEndTime, timestamp));
                }
                else
                {
                    singer.Break.CompletionRatio.Set(1.0f);
                }
            }
        }

        /// <summary>
        /// Only the item whose LineIndex owns the cue bar writes it, which keeps the singer's other
        /// lines from hiding it. Outside the cue bar phase the bar is hidden and its position
        /// reset.
        /// </summary>
        void UpdateCueBar(int timestamp, SingerItem singer)
        {
            if (LineIndex == singer.CueBar.LineIndex)
            {
                if (Timecode.HasCueBar && timestamp >= Timecode.CueBarStartTime && timestamp < Timecode.CueBarEndTime)
                {
                    singer.CueBar.Visible.Set(true);
                    singer.CueBar.PositionRatio.Set(
                        Linear.Instance.Compute(Timecode.CueBarStartTime, Timecode.CueBarEndTime, timestamp));
                }
                else
                {
                    singer.CueBar.Visible.Set(false);
                    singer.CueBar.PositionRatio.Set(0.0f);
                }
            }
        }

        /// <summary>
        /// The banner stays at 1 unless there is a break. The fade anchor is the cue bar start if
        /// there is one, else the coloring start, and breakFadeOutEndTime lies FadeDurationMs
        /// before that anchor. For a break at 2000 with a cue bar at 6000, the banner is 1 until
        /// 2000, falls over 2000 to 2500, stays at 0 until 5500, rises over 5500 to 6000, and is 1
        /// after that. A break starting at 0 skips the falling step and goes straight to 0.
        /// </summary>
        void UpdateDuet(int timestamp, SingerItem singer)
        {
            // Update calls this only when the player is a duet.
            KmlDebug.AssertThrow<InvalidOperationException>(kmlPlayer.IsDuet, "Reserved to duets");

            float duetOpacity = 1f;
            if (Timecode.HasBreak)
            {
                //  add 2 lines of timecode to keep code cleaner
                var breakStartTime = Timecode.BreakStartTime;
                var breakFadeInEndTime = breakStartTime + FadeDurationMs;
                var breakFadeOutStartTime = Timecode.HasCueBar
                                                ? Timecode.CueBarStartTime
                                                : Timecode.LineColoringStartTime;
                var breakFadeOutEndTime = breakFadeOutStartTime - FadeDurationMs;

                // here are all the use cases of the opacity of the duet purple banner:
                // - fade it back in during the break
                if (timestamp <= breakFadeOutStartTime)
                {
                    // - 500ms before the singing break then the break finishing
                    //   in the case of a break and a cue_bar
                    if (timestamp > breakFadeOutEndTime)
                    {
                        duetOpacity = Linear.Instance.Compute(breakFadeOutEndTime, breakFadeOutStartTime,
                                                                      timestamp);
                    }
                    // - 500ms before the singing break
                    //   in the case where there's no break
                    else if ((breakStartTime == 0) || (timestamp > breakFadeInEndTime))
                    {
                        duetOpacity = 0f;
                    }
                    // - 500ms after the singing break has started
                    else if (timestamp > breakStartTime)
                    {
                        duetOpacity = 1f - Linear.Instance.Compute(breakStartTime, breakFadeInEndTime, timestamp);
                    }
                }
            }
            singer.DuetBackgroundOpacity.Set(duetOpacity);
        }

        /// <summary>
        /// Walks the timecode's phases in order, and the first range that holds the timestamp wins.
        /// The line is hidden before the fade-in, fades in unlit, is fully visible and unlit while
        /// waiting, and is lit letter by letter during coloring. It stays fully lit until and
        /// through the fade-out, then is hidden again.
        /// </summary>
        void UpdateText(int timestamp, LineItem line)
        {
            // Reached when a break or cue bar starts the window before the fade-in.
            if (timestamp < Timecode.FadeInStartTime)
            {
                SetCurrentLetterIndexAndTint(line, 0, 0.0f);
                line.Opacity.Set(0.0f);
                line.IsActive.Set(false);
            }
            else if (timestamp >= Timecode.FadeInStartTime && timestamp < Timecode.FadeInEndTime)
            {
                SetCurrentLetterIndexAndTint(line, 0, 0.0f);
                line.Opacity.Set(Linear.Instance.Compute(Timecode.FadeInStartTime, Timecode.FadeInEndTime, timestamp));
                line.IsActive.Set(false);
            }
            else if (timestamp >= Timecode.FadeInEndTime && timestamp < Timecode.LineColoringStartTime)
            {
                SetCurrentLetterIndexAndTint(line, 0, 0.0f);
                line.Opacity.Set(1.0f);
                line.IsActive.Set(timestamp > Timecode.BallStartTime);
            }
            else if (timestamp >= Timecode.LineColoringStartTime && timestamp < Timecode.LineColoringEndTime)
            {
                var currentLetterIndex = GetCurrentLetter(line, timestamp);
                var currentLetterTint = GetCurrentLetterTint(line, currentLetterIndex, timestamp);

                SetCurrentLetterIndexAndTint(line, currentLetterIndex, currentLetterTint);
                line.Opacity.Set(1.0f);
                line.IsActive.Set(true);
            }
            else if (timestamp >= Timecode.LineColoringEndTime && timestamp < Timecode.FadeOutStartTime)
            {
                SetCurrentLetterIndexAndTint(line, line.Letters.Count - 1, 1.0f);
                line.Opacity.Set(1.0f);
                line.IsActive.Set(false);
            }
            else if (timestamp >= Timecode.FadeOutStartTime && timestamp < Timecode.FadeOutEndTime)
            {
                SetCurrentLetterIndexAndTint(line, line.Letters.Count - 1, 1.0f);
                line.Opacity.Set(1.0f - Linear.Instance.Compute(Timecode.FadeOutStartTime, Timecode.FadeOutEndTime,
                                                           timestamp));
                line.IsActive.Set(false);
            }
            else
            {
                // Update never passes a timestamp at or past FadeOutEndTime, so when called from
                // Update this branch only catches timestamps that the earlier ranges leave
                // uncovered.
                SetCurrentLetterIndexAndTint(line, 0, 0.0f);
                line.Opacity.Set(0.0f);
                line.IsActive.Set(false);
            }
        }

        /// <summary>
        /// Filled once by the constructor; the field initializer runs before the constructor body,
        /// so the list already exists there even though it is declared last. The same list is
        /// handed to the singer's line slot each time this item takes that slot over.
        /// </summary>
        readonly DirtyList<SyllableItem> syllableItems = new DirtyList<SyllableItem>();

    }
}
