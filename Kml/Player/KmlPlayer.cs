/*
 * Turns a KmlSong into a timeline of timed lines and renders frames from it for the current time.
 * The constructor sizes a Frame from the singer count and the configured lines per singer, then
 * builds TimelineItems singer by singer, splits them into groups at long pauses and sets fade
 * times page by page. It then adds cue bars, breaks, ball start times, credit timing and, for
 * duets, each singer's end time. Seek and Skip only move CurrentTime; Render then updates the
 * items active at that time, clears unused slots and sets the ball, credits and duet opacities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Kml.Player.Interpolation;
using Kml.Renderer;
using Kml.Serialization;
using Kml.Utilities;

namespace Kml.Player
{
    public class KmlPlayer
    {
        /// <summary>
        /// The cue bar starts this many ms before a line's coloring starts; for example, a line
        /// colored from 5000 gets its cue bar at 4000.
        /// </summary>
        public const int CUE_BAR_DURATION = 1000;
        public const int FADEOUT_DURATION = 700;
        /// <summary>
        /// AdjustDuet stores end times in an array of this size, so songs with more singers fail
        /// its assertion.
        /// </summary>
        public const int MaxNbSingers = 4;

        /// <summary>
        /// Filled once by AdjustDuet with each singer's latest item EndTime, in singer order, and
        /// read by UpdateDuet; it stays null for solo songs.
        /// </summary>
        private List<int> duetSingerEndTimes;
        /// <summary>
        /// A line gets a cue bar only when its coloring starts at least this long after the
        /// previous line of the same singer stopped coloring, or after time 0 for the singer's
        /// first line.
        /// </summary>
        private const int CUE_BAR_MINIMUM_DELAY = 750;
        /// <summary>
        /// Slopes are in lines per ms: 0.003 spaces consecutive fade-outs about 333 ms apart, and
        /// the minimum and maximum values bound the spacing to 1000 and 250 ms.
        /// </summary>
        private const double DEFAULT_SLOPE_VALUE = 0.003;
        private const int DELAY_BEFORE_END = 1000;
        private const int DELAY_BEFORE_START = 1000;
        private const int DELAY_BETWEEN_FADEIN = 100;
        private const int FADEIN_DURATION = 400;
        private const double MAX_SLOPE_VALUE = 0.004;
        private const double MIN_SLOPE_VALUE = 0.001;
        /// <summary>
        /// A break is shown when a line's coloring starts at least this many ms after the previous
        /// item's EndTime.
        /// </summary>
        public const int PAGE_WAIT_FOR_BREAK = 1625;
        /// <summary>
        /// A pause of at least this many ms between one line's coloring end and the next line's
        /// start closes the current group, so its fade times are computed on their own and display
        /// slots restart at 0.
        /// </summary>
        private const int PAGE_WAIT_START_NEW_PAGE = 6000;

        public int CurrentTime { get; private set; }
        /// <summary>
        /// When false, UpdateFrame skips UpdateBall, so the ball values are left as they are.
        /// </summary>
        public bool HasBall { get; set; }
        public KmlSong Song { get; private set; }

        private readonly KmlPlayerConfig config;
        private readonly Frame frame;
        /// <summary>
        /// Built once by InitializeKmlData; later calls only read it.
        /// </summary>
        private Timeline timeline;

		/// <summary>
		/// The order matters here: config must be set before GetNumberOfLines reads it, and frame
		/// must exist before InitializeKmlData, which uses frame.MaxLinesDisplayedPerSinger for
		/// slot numbering.
		/// </summary>
		public KmlPlayer(KmlSong song, KmlPlayerConfig config)
		{
			this.config = config;
			// A song with no singers fails here, before a Frame is built.
			KmlDebug.AssertThrow<ArgumentException>(song.Singers.Count > 0, "The number of singers is 0. At least 1 should be present.");
			Song = song;
			frame = new Frame (song.Singers.Count, GetNumberOfLines (song));
			InitializeKmlData ();
		}

        public bool IsDuet
        {
            get { return Song.Singers.Count > 1; }
        }

        /// <summary>
        /// Because Seek clamps to DurationMs, skipping past the end lands exactly on DurationMs and
        /// this becomes true.
        /// </summary>
        public bool HasEnded()
        {
            return CurrentTime >= Song.DurationMs;
        }

        public Frame Render()
        {
            // Reset runs on every call, but the frame is recomputed only when CurrentTime differs
            // from the time the frame last stored, so repeated calls at the same time skip
            // UpdateFrame.
            frame.Reset();

            if (frame.CurrentTime.Value != CurrentTime)
            {
                frame.CurrentTime.Set(CurrentTime);
                UpdateFrame();
            }

            return frame;
        }

        public void Seek(int timeMs)
        {
            // Out-of-range times are clamped: Seek(-50) sets 0, and DurationMs + 10 sets
            // DurationMs. No rendering happens until Render is called.
            if (timeMs < 0)
                timeMs = 0;
            else if (timeMs > Song.DurationMs)
                timeMs = Song.DurationMs;

            CurrentTime = timeMs;
        }

        public void Skip(int deltaMs)
        {
            // A negative delta rewinds; both directions go through the clamp in Seek.
            Seek(CurrentTime + deltaMs);
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            // Writes one line per timeline item, in the timeline's enumeration order.
            foreach (var item in timeline)
                builder.AppendLine(item.ToString());

            return builder.ToString();
        }

        /// <summary>
        ///     Compute required preload before displaying the line based on the previous line displayed.
        ///     The maxNbShowLine defines the max number of lines shown at the same time for one singer.
        /// </summary>
        private static void ActionScriptComputeDisplayTime(int maxNbShowLine, IList<TimelineItem> lines)
        {
            // Takes one singer's group of lines, which must not be empty because lines[0] is read,
            // and walks it page by page with maxNbShowLine lines per page. The first page gets
            // staggered fade-ins, the last page gets a common fade-out, and each pair of pages
            // swaps line j of one for line j of the next. The loop leaves through the break on the
            // last page.
            int i;
            // Example: when coloring of the first line starts at 5000, the first fade-in starts at
            // 5000 - 400 - 1000 = 3600.
            var firstLineDelayStartTimecode = lines[0].Timecode.LineColoringStartTime - FADEIN_DURATION - DELAY_BEFORE_START;
            // Example: when the last line stops coloring at 60000, last-page lines fade out from
            // 60000 + 700 + 1000 = 62700.
            var lastLineDelayEndTimecode = lines[lines.Count - 1].Timecode.LineColoringEndTime + FADEOUT_DURATION + DELAY_BEFORE_END;
            var nbLineToEmpty = ActionScriptComputeNbLineToEmpty(lines, maxNbShowLine, 0);

            for (i = 0; i < lines.Count; i += maxNbShowLine)
            {
                var currentPageIndex = i/maxNbShowLine;

                var slopeValue = DEFAULT_SLOPE_VALUE;
                var realSlopeValue = DEFAULT_SLOPE_VALUE;

                var prevNbLineToEmpty = nbLineToEmpty;
                // prevNbLineToEmpty is the size of the current page and nbLineToEmpty is the size
                // of the next page, which is 0 if there is none. With 5 lines and 2 per page, the
                // pairs are 2/2, 2/1 and 1/0.
                nbLineToEmpty = ActionScriptComputeNbLineToEmpty(lines, maxNbShowLine, i + maxNbShowLine);

                if (currentPageIndex == 0)
                {
                    // First-page lines start fading in 100 ms apart. A start before 0 is moved to
                    // 0 and the duration is shortened by the overshoot: -150 gives start 0 and
                    // duration 250, and -500 would give -100, so the duration becomes 1.
                    for (var j = 0; j < prevNbLineToEmpty; j++)
                    {
                        var firstPageLine = lines[j];
                        KmlDebug.AssertThrow<InvalidOperationException>(firstPageLine.Timecode.FadeInStartTime == 0 || firstPageLine.Timecode.FadeInStartTime == firstLineDelayStartTimecode + DELAY_BETWEEN_FADEIN * j, "FadeInStartTime is already initialized.");
                        firstPageLine.Timecode.FadeInStartTime = firstLineDelayStartTimecode + DELAY_BETWEEN_FADEIN * j;
                        var duration = FADEIN_DURATION;
                        if (0 > firstPageLine.Timecode.FadeInStartTime)
                        {
                            duration += firstPageLine.Timecode.FadeInStartTime;
                            firstPageLine.Timecode.FadeInStartTime = 0;
                            if (0 >= duration)
                                duration = 1;
                        }
                        firstPageLine.Timecode.FadeInDuration = duration;
                    }
                }

                // Compute last page time;
                if (currentPageIndex == (lines.Count - 1)/maxNbShowLine)
                {
                    for (var j = 0; j < prevNbLineToEmpty; j++)
                    {
                        var lastLine = lines[i + j];
                        KmlDebug.AssertThrow<InvalidOperationException>(lastLine.Timecode.FadeOutStartTime == 0 || lastLine.Timecode.FadeOutStartTime == lastLineDelayEndTimecode || lastLine.Timecode.LineColoringEndTime == lastLine.Timecode.FadeInStartTime + FADEIN_DURATION + FADEOUT_DURATION, "Variable already initialized or value expected if wrong.");
                        lastLine.Timecode.FadeOutStartTime = lastLineDelayEndTimecode;
                        lastLine.Timecode.FadeOutDuration = FADEOUT_DURATION;
                        // A short line keeps the shared fade-out only if it colors past its
                        // fade-in plus 1100 ms. Otherwise it fades out after its fade-in, or at
                        // its coloring end if that is later. Example: fade-in at 1000 and coloring
                        // end at 1800 give a fade-out at max(1400, 1800) = 1800.
                        if (lastLine.Timecode.LineColoringEndTime < lastLine.Timecode.FadeInStartTime + FADEIN_DURATION + FADEOUT_DURATION)
                        {
                            lastLine.Timecode.FadeOutStartTime = lastLine.Timecode.FadeInStartTime + FADEIN_DURATION;
                            if (lastLine.Timecode.FadeOutStartTime < lastLine.Timecode.LineColoringEndTime)
                                lastLine.Timecode.FadeOutStartTime = lastLine.Timecode.LineColoringEndTime;
                        }
                    }
                    break;
                }
                // Although named for the first line, this value comes from the current page's last
                // line, which is the last to leave the page.
                var lastLineDisplayed = lines[i + prevNbLineToEmpty - 1];
                var prevPageFirstLineEndTimecode = lastLineDisplayed.Timecode.LineColoringEndTime + FADEOUT_DURATION;

                var nextPageFirstLine = lines[i + maxNbShowLine];
                var nextPageFirstLineStartTimecode = nextPageFirstLine.Timecode.LineColoringStartTime - FADEIN_DURATION - DELAY_BEFORE_START;

                var lineOffset = prevNbLineToEmpty - 1;
                var endTimecodeOffset = prevPageFirstLineEndTimecode;
                // When the next page would need to appear before the current page has emptied,
                // current lines fade out on a line-index/time slope: line j leaves at (j - offset)
                // / slope. The slope is clamped to 0.001..0.004 lines per ms, and realSlopeValue
                // keeps the unclamped value for the fallback below.
                if (nextPageFirstLineStartTimecode < prevPageFirstLineEndTimecode)
                {
                    // The 1.0 forces floating-point division. Example: 4 lines, a current page
                    // ending at 20000 and a next page starting at 19000 give 3/1000 = 0.003. A
                    // one-line page gives 0, which is raised to the minimum.
                    slopeValue = (prevNbLineToEmpty - 1.0) / (prevPageFirstLineEndTimecode - nextPageFirstLineStartTimecode);
                    realSlopeValue = slopeValue;

                    if (slopeValue < MIN_SLOPE_VALUE)
                    {
                        slopeValue = MIN_SLOPE_VALUE;
                        endTimecodeOffset = nextPageFirstLineStartTimecode;
                        lineOffset = 0;
                    }
                    else if (slopeValue > MAX_SLOPE_VALUE)
                    {
                        slopeValue = MAX_SLOPE_VALUE;
                    }
                }
                else
                {
                    lineOffset = 0;
                    endTimecodeOffset = nextPageFirstLineStartTimecode;
                }

                var predictorFunctionOffset = lineOffset - slopeValue*endTimecodeOffset;

                // Two pages overlap
                var lineIndex = Math.Min(prevNbLineToEmpty, nbLineToEmpty);
                for (var j = 0; j < lineIndex; j++)
                {
                    var lineCurrentPage = lines[i + j];
                    lineCurrentPage.Timecode.FadeOutDuration = FADEOUT_DURATION;
                    var lineCurrentPageFadeOutTime = lineCurrentPage.Timecode.LineColoringEndTime + FADEOUT_DURATION;

                    var lineNextPage = lines[i + maxNbShowLine + j];
                    lineNextPage.Timecode.FadeInDuration = FADEIN_DURATION;
                    var nextLineNextPageFadeInTime = lineNextPage.Timecode.LineColoringStartTime - FADEIN_DURATION - DELAY_BEFORE_START;
                    // When a line's own fade-out would end after its successor's normal fade-in
                    // start, the gap between them is split instead. Coloring ending at 10000 and
                    // the next line starting at 11000 give 500 for the transition and 250 for each
                    // fade, so the fade-out runs 10000–10250 and the fade-in starts at 11000 - 500
                    // - 250 = 10250.
                    if (lineCurrentPageFadeOutTime > nextLineNextPageFadeInTime)
                    {
                        var timeForTransition = (lineNextPage.Timecode.LineColoringStartTime - lineCurrentPage.Timecode.LineColoringEndTime) / 2;

                        lineCurrentPage.Timecode.FadeOutDuration = lineNextPage.Timecode.FadeInDuration = timeForTransition / 2;
                        lineCurrentPageFadeOutTime = lineCurrentPage.Timecode.LineColoringEndTime + lineCurrentPage.Timecode.FadeOutDuration;

                        nextLineNextPageFadeInTime = lineNextPage.Timecode.LineColoringStartTime - timeForTransition - lineNextPage.Timecode.FadeInDuration;

                        KmlDebug.AssertThrow<InvalidOperationException>(lineCurrentPage.Timecode.FadeOutStartTime == 0, "Variable should not be already initialized.");
                        lineCurrentPage.Timecode.FadeOutStartTime = lineCurrentPageFadeOutTime - lineCurrentPage.Timecode.FadeOutDuration;
                        KmlDebug.AssertThrow<InvalidOperationException>(lineNextPage.Timecode.FadeInStartTime == 0, "Variable should not be already initialized.");
                        lineNextPage.Timecode.FadeInStartTime = nextLineNextPageFadeInTime;
                        continue;
                    }

                    // The predicted slope time is compared with two limits. If it comes after the
                    // next line's fade-in, it is capped at that fade-in and the prediction is
                    // refitted with the unclamped slope through that point for the later lines.
                    // Otherwise the later of the prediction and the line's own end (coloring end +
                    // 700) is used.
                    var lastLineCurrentPageFadeOutTime = (int) ((j - predictorFunctionOffset)/slopeValue);

                    if (lastLineCurrentPageFadeOutTime > nextLineNextPageFadeInTime)
                    {
                        lineCurrentPageFadeOutTime = nextLineNextPageFadeInTime;

                        slopeValue = realSlopeValue;
                        predictorFunctionOffset = j - slopeValue*nextLineNextPageFadeInTime;
                        lastLineCurrentPageFadeOutTime = (int) ((j - predictorFunctionOffset)/slopeValue);
                    }
                    else if (lastLineCurrentPageFadeOutTime >= lineCurrentPageFadeOutTime)
                    {
                        lineCurrentPageFadeOutTime = lastLineCurrentPageFadeOutTime;
                    }
                    else
                    {
                        lastLineCurrentPageFadeOutTime = lineCurrentPageFadeOutTime;
                    }

                    KmlDebug.AssertThrow<InvalidOperationException>(lineCurrentPage.Timecode.FadeOutStartTime == 0 || lineCurrentPage.Timecode.FadeOutStartTime + lineCurrentPage.Timecode.FadeOutDuration == lineCurrentPageFadeOutTime, "The variable is already initialized or the");
                    lineCurrentPage.Timecode.FadeOutStartTime = lineCurrentPageFadeOutTime - FADEOUT_DURATION;
                    // In every branch above, the predicted time ends equal to the chosen fade-out
                    // end, or that end equals the fade-in, so the next-page line starts fading in
                    // just as line j finishes fading out.
                    if (lineCurrentPageFadeOutTime >= nextLineNextPageFadeInTime)
                    {
                        nextLineNextPageFadeInTime = lineCurrentPageFadeOutTime;
                    }
                    else if (lastLineCurrentPageFadeOutTime < nextLineNextPageFadeInTime)
                    {
                        nextLineNextPageFadeInTime = lastLineCurrentPageFadeOutTime;
                    }
                    KmlDebug.AssertThrow<InvalidOperationException>(lineNextPage.Timecode.FadeInStartTime == 0 || lineNextPage.Timecode.FadeInStartTime == nextLineNextPageFadeInTime, "FadeInStartTime is already initialized.");
                    lineNextPage.Timecode.FadeInStartTime = nextLineNextPageFadeInTime;
                }

                // Lines left only on the current page, on the next page, or empty
                var maxPageSize = Math.Max(prevNbLineToEmpty, nbLineToEmpty);
                // These are slots filled on only one page. A current-page line here fades out at
                // the later of its predicted slope time and its own coloring end + 700; a
                // next-page line fades in at the earlier of its normal start and the predicted
                // time.
                for (var j = lineIndex; j < maxPageSize; j++)
                {
                    var lastLineCurrentPageFadeOutTime = (int) ((j - predictorFunctionOffset)/slopeValue);
                    var lineCurrentPage = j >= prevNbLineToEmpty ? null : lines[i + j];
                    var lineNextPage = j >= nbLineToEmpty ? null : lines[i + maxNbShowLine + j];

                    if (lineCurrentPage != null)
                    {
                        lineCurrentPage.Timecode.FadeOutDuration = FADEOUT_DURATION;
                        var lineCurrentPageFadeOutTime = lineCurrentPage.Timecode.LineColoringEndTime + lineCurrentPage.Timecode.FadeOutDuration;
                        if (lastLineCurrentPageFadeOutTime >= lineCurrentPageFadeOutTime)
                        {
                            lineCurrentPageFadeOutTime = lastLineCurrentPageFadeOutTime;
                        }
                        KmlDebug.AssertThrow<InvalidOperationException>(lineCurrentPage.Timecode.FadeOutStartTime == 0 || lineCurrentPage.Timecode.FadeOutStartTime + lineCurrentPage.Timecode.FadeOutDuration == lineCurrentPageFadeOutTime, "Variable already initialized or the value doesn't fit the end time.");
                        lineCurrentPage.Timecode.FadeOutStartTime = lineCurrentPageFadeOutTime - lineCurrentPage.Timecode.FadeOutDuration;
                    }

                    if (lineNextPage == null)
                        continue;

                    lineNextPage.Timecode.FadeInDuration = FADEIN_DURATION;
                    var nextLineNextPageFadeInTime = lineNextPage.Timecode.LineColoringStartTime - lineNextPage.Timecode.FadeInDuration - DELAY_BEFORE_START;
                    if (lastLineCurrentPageFadeOutTime < nextLineNextPageFadeInTime)
                    {
                        nextLineNextPageFadeInTime = lastLineCurrentPageFadeOutTime;
                    }
                    KmlDebug.AssertThrow<InvalidOperationException>(lineNextPage.Timecode.FadeInStartTime == 0 || lineNextPage.Timecode.FadeInStartTime == nextLineNextPageFadeInTime, "FadeInStartTime is already initialized.");
                    lineNextPage.Timecode.FadeInStartTime = nextLineNextPageFadeInTime;
                }
            }
        }

        private static int ActionScriptComputeNbLineToEmpty(ICollection<TimelineItem> lines, int maxNbShowLine, int startIndex)
        {
            // The result is the count of lines from startIndex, capped at a page and never
            // negative. With 5 lines and 2 per page, start 4 gives 1 and start 6 gives 0.
            var nbLines = lines.Count - startIndex;
            if (nbLines >= maxNbShowLine)
                return maxNbShowLine;

            return Math.Max(nbLines, 0);
        }

        private void AddCueBarsBreaksAndBall()
        {
            // previousItem is the item enumerated just before. It is dropped when the singer
            // changes, so each singer's first item is measured from time 0.
            TimelineItem previousItem = null;

            foreach (var timelineItem in timeline)
            {
                if (previousItem != null && timelineItem.SingerIndex != previousItem.SingerIndex)
                    previousItem = null;

                var previousTimecodeEndTime = 0;
                if (previousItem != null)
                    previousTimecodeEndTime = previousItem.Timecode.LineColoringEndTime;

                // Example: the previous line stops coloring at 4000 and this one starts at 5000.
                // The gap of 1000 is at least 750, so the cue bar starts at 4000; a gap of 500
                // leaves CueBarStartTime unset.
                if (timelineItem.Timecode.LineColoringStartTime - previousTimecodeEndTime >= CUE_BAR_MINIMUM_DELAY)
                    timelineItem.Timecode.CueBarStartTime = timelineItem.Timecode.LineColoringStartTime - CUE_BAR_DURATION;

                var previousItemEndTime = previousItem != null ? previousItem.Timecode.EndTime : 0;
                var delta = timelineItem.Timecode.LineColoringStartTime - previousItemEndTime;
                // Breaks are measured from the previous item's EndTime. Example: EndTime 10000,
                // start 12000 and a fade-in of 400 give a break from 10000 lasting 2000 + 400 =
                // 2400.
                if (delta >= PAGE_WAIT_FOR_BREAK)
                {
                    timelineItem.Timecode.BreakStartTime = previousItemEndTime;
                    timelineItem.Timecode.BreakDuration = delta + timelineItem.Timecode.FadeInDuration;
                }

                timelineItem.Timecode.BallStartTime = timelineItem.Timecode.LineColoringStartTime;

                // Adjust ball on start
                if (timelineItem.LineIndex == 0)
                {
                    if (timelineItem.Timecode.BallStartTime - previousTimecodeEndTime > DELAY_BEFORE_START)
                    {
                        timelineItem.Timecode.BallStartTime -= DELAY_BEFORE_START;
                    }
                    else
                    {
                        timelineItem.Timecode.BallStartTime = previousTimecodeEndTime;
                    }
                }

                timelineItem.Validate();

                previousItem = timelineItem;
            }
        }

        private void AdjustCredits()
        {
            var latestLyricsTimestamp =
                timeline.Select(timelineItem => timelineItem.Timecode.EndTime).Concat(new[] {0}).Max();
            Song.Credits.AdjustStartTime(latestLyricsTimestamp);
        }

        private void AdjustDuet()
        {
            KmlDebug.AssertThrow<InvalidOperationException>(IsDuet, "Reserved for duets");

            var numSingers = Song.Singers.Count;
            KmlDebug.AssertThrow<InvalidOperationException>(numSingers <= MaxNbSingers,
                "Unexpected number of singers: adjust MaxNbSingers accordingly");

            // Slots start at -1 so that a singer with no items fails the positive end-time
            // assertion below.
            var singerEndTimes = new int[MaxNbSingers];
            for (var j = 0; j < numSingers ; j++)
                singerEndTimes[j] = -1;


            // Populate "singerEndTimes[]" from timeline
            foreach (var timelineItem in timeline)
            {
                var timecode = timelineItem.Timecode;
                KmlDebug.AssertThrow<InvalidOperationException>(timelineItem.SingerIndex >= 0 && timelineItem.SingerIndex < numSingers, "Indexes do not match");
                if (timecode.EndTime > singerEndTimes[timelineItem.SingerIndex])
                    singerEndTimes[timelineItem.SingerIndex] = timecode.EndTime;
            }

            // This runs once per player; a second call would fail here.
            KmlDebug.AssertThrow<InvalidOperationException>(duetSingerEndTimes == null, "duetSingerEndTimes already set!");

            duetSingerEndTimes = new List<int>(numSingers);
            for (var j = 0 ; j < numSingers ; j += 1)
            {
                KmlDebug.AssertThrow<InvalidOperationException>(singerEndTimes[j] > 0, "Uninitialized last timelineItem for singer " + j);
                duetSingerEndTimes.Add(singerEndTimes[j]);
            }
        }

        private int GetNumberOfLines(KmlSong song)
        {
            // The line count the Frame is sized with: the solo setting for one singer, the duet
            // setting otherwise.
            var numberOfLines = config.NumberOfLinesForSolo;
            if (song.Singers.Count > 1)
                numberOfLines = config.NumberOfLinesForDuet;
            return numberOfLines;
        }

        private int GetSyllableIndex(LineItem line)
        {
            // Letters are counted from 1 across all syllables, and the method returns the syllable
            // that holds letter CurrentLetterIndex. With syllables of 3 and 2 letters, index 4
            // gives syllable 1. Index 0 or an index past the last letter gives -1.
            var curLetterIndex = 0;
            for (var i = 0; i < line.Syllables.Count; ++i)
            {
                var syllable = line.Syllables[i];

                for (var j = 0; j < syllable.Letters.Count; ++j)
                {
                    if (++curLetterIndex == line.CurrentLetterIndex)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        private void InitializeKmlData()
        {
            // Ids start at 1 and are unique across singers; ResetLine marks an empty frame slot
            // with -1.
            var lineId = 1;
            timeline = new Timeline();

            var currentTimelineItemForSinger = new List<TimelineItem>();

            for (var singerIndex = 0; singerIndex < Song.Singers.Count ; singerIndex++)
            {
                // The flush after each singer's pages keeps the list empty when the next singer
                // starts.
                KmlDebug.AssertThrow<InvalidOperationException>(currentTimelineItemForSinger.Count == 0, "When starting this loop, the number of items should be 0;");

                var singer = Song.Singers[singerIndex];

                // Used to determine and compute the page display
                var lineIndex = 0;

                TimelineItem lastItem = null;

                foreach (var page in singer.Pages)
                {
                    foreach (var line in page.Lines)
                    {
                        var timecode = new Timecode
                            {
                                LineColoringStartTime = line.GetStartTime(),
                                LineColoringDuration = line.GetDuration()
                            };

                        // The pause is measured from the previous line of this singer, because
                        // lastItem is reset for each singer.
                        if (lastItem != null && timecode.LineColoringStartTime - lastItem.Timecode.LineColoringEndTime >= PAGE_WAIT_START_NEW_PAGE)
                        {
                            ActionScriptComputeDisplayTime(frame.MaxLinesDisplayedPerSinger, currentTimelineItemForSinger);
                            currentTimelineItemForSinger.Clear();

                            lineIndex = 0;
                        }

                        KmlDebug.AssertThrow<InvalidOperationException>(lineIndex < frame.MaxLinesDisplayedPerSinger, "The line index cannot exceed the max number of line permitted.");
                        var item = new TimelineItem(this, lineId++, singerIndex, lineIndex, timecode, line);

                        timeline.Add(item);

                        currentTimelineItemForSinger.Add(item);

                        lastItem = item;
                        lineIndex = (lineIndex + 1)%frame.MaxLinesDisplayedPerSinger;
                    }
                }

                if (currentTimelineItemForSinger.Count > 0)
                {
                    ActionScriptComputeDisplayTime(frame.MaxLinesDisplayedPerSinger, currentTimelineItemForSinger);
                    currentTimelineItemForSinger.Clear();
                }
            }

            // Cue bars, breaks and ball times come after the fade passes because the break
            // duration reads FadeInDuration, which only those passes set. Credits and duet timing
            // run last, on the final timeline.
            AddCueBarsBreaksAndBall();
            AdjustCredits();
            if (IsDuet)
                AdjustDuet();
        }

        private void ResetCueBar(CueBar cueBar)
        {
            cueBar.LineIndex.Set(0);
            cueBar.PositionRatio.Set(0);
            cueBar.Visible.Set(false);
        }

        private void ResetBreak(Break break_)
        {
            break_.Opacity.Set(0);
            break_.CompletionRatio.Set(0);
        }

        private void ResetLine(LineItem line)
        {
            // Only an occupied slot is cleared, so slots that are already empty are not rewritten.
            if (line.LineId.Value != -1)
            {
                line.LineId.Set(-1);
                line.SetSyllableItems(new DirtyList<SyllableItem>());
                line.CurrentLetterIndex.Set(0);
                line.CurrentLetterTint.Set(0);
                line.Opacity.Set(0);
            }
        }

        private void UpdateBall(Ball ball, ReadOnlyDirtyList<LineItem> lines, int lineIndex, int timestamp)
        {
            // -1 means no active line for this singer, so the ball is hidden and rewound.
            if (lineIndex == -1)
            {
                ball.Visible.Set(false);
                ball.PositionRatio.Set(0);
                return;
            }

            var line = lines[lineIndex];
            var syllableIndex = GetSyllableIndex(line);
            if (syllableIndex == -1)
            {
                // Not currently displaying syllables, we are on the start transition
                if (lineIndex == 0)
                {
                    var timelineItem = timeline.GetItem(line.LineId);

                    ball.LineFromIndex.Set(-1);
                    ball.SyllableFromIndex.Set(-1);
                    ball.LineToIndex.Set(0);
                    ball.SyllableToIndex.Set(0);

                    var toSyllable = line.Syllables[0];
                    // fromTimestamp mirrors BallStartTime across the first syllable's start,
                    // putting BallStartTime halfway. Example: a syllable at 5000 with the ball
                    // starting at 4000 gives 3000.
                    var fromTimestamp = toSyllable.StartTime - 2*(toSyllable.StartTime - timelineItem.Timecode.BallStartTime);
                    ball.PositionRatio.Set(config.BallInterpolator.Compute(fromTimestamp, toSyllable.StartTime, timestamp));
                    ball.Visible.Set(true);
                }
                else // Not the first line
                {
                    ball.PositionRatio.Set(0);
                    ball.Visible.Set(false);
                }
            }
            else
            {
                var syllable = line.Syllables[syllableIndex];

                ball.LineFromIndex.Set(lineIndex);
                ball.SyllableFromIndex.Set(syllableIndex);
                ball.Visible.Set(true);

                // If we are currently displaying the last syllable of the line
                if (syllableIndex == line.Syllables.Count - 1)
                {
                    // If the current line is the last line we can display
                    if (lineIndex == frame.MaxLinesDisplayedPerSinger - 1)
                    {
                        ball.LineToIndex.Set(-1);
                        ball.SyllableToIndex.Set(-1);

                        var toTimestamp = syllable.StartTime + 2*syllable.Duration;
                        ball.PositionRatio.Set(config.BallInterpolator.Compute(syllable.StartTime, toTimestamp, timestamp));
                    }

                    else if (lines[lineIndex + 1].LineId == -1) // If the next line doesn't contain valid content
                    {
                        ball.LineToIndex.Set(-1);
                        ball.SyllableToIndex.Set(-1);

                        var toTimestamp = syllable.StartTime + 2*syllable.Duration;
                        ball.PositionRatio.Set(config.BallInterpolator.Compute(syllable.StartTime, toTimestamp, timestamp));
                    }

                    else
                    {
                        // The ball jumps to the first syllable of the next slot, arriving when
                        // that syllable starts.
                        ball.LineToIndex.Set(lineIndex + 1);
                        ball.SyllableToIndex.Set(0);
                        ball.PositionRatio.Set(config.BallInterpolator.Compute(syllable.StartTime, lines[lineIndex + 1].Syllables[0].StartTime, timestamp));
                    }
                }
                else
                {
                    ball.LineToIndex.Set(lineIndex);
                    ball.SyllableToIndex.Set(syllableIndex + 1);

                    var nextSyllable = line.Syllables[syllableIndex + 1];
                    ball.PositionRatio.Set(config.BallInterpolator.Compute(syllable.StartTime, nextSyllable.StartTime, timestamp));
                }
            }
        }

        private void UpdateCredits(int timestamp)
        {
            // Have not yet reached when the credits should be displayed
            if (timestamp < Song.Credits.StartTime)
            {
                frame.CreditsOpacity.Set(0);
            }
            // We are going to display the credits
            else if (timestamp < Song.Credits.StartTime + FADEIN_DURATION)
            {
                var endTimestamp = Song.Credits.StartTime + FADEIN_DURATION;
                frame.CreditsOpacity.Set(Linear.Instance.Compute(Song.Credits.StartTime, endTimestamp, timestamp));
            }
            // Displaying the credits but we are not in the middle of a fade period
            else if (timestamp < Song.Credits.StartTime + Song.Credits.Duration - FADEIN_DURATION)
            {
                frame.CreditsOpacity.Set(1);
            }
            // We are currently exiting the credits
            else if (timestamp < Song.Credits.StartTime + Song.Credits.Duration)
            {
                var startTimestamp = Song.Credits.StartTime + Song.Credits.Duration - FADEIN_DURATION;
                var endTimestamp = Song.Credits.StartTime + Song.Credits.Duration;

                frame.CreditsOpacity.Set(1 - Linear.Instance.Compute(startTimestamp, endTimestamp, timestamp));
            }
            else
            {
                frame.CreditsOpacity.Set(0);
            }
        }

        private void UpdateDuet(int timestamp)
        {
            KmlDebug.AssertThrow<InvalidOperationException>(IsDuet, "Reserved for duets");
            KmlDebug.AssertThrow<InvalidOperationException>(duetSingerEndTimes != null, "duetSingerEndTimes not set");
            KmlDebug.AssertThrow<InvalidOperationException>(duetSingerEndTimes.Count == frame.Singers.Count, "Numbers of singers don't match");

            // Each singer's break opacity stays at 1 until that singer's end time and then drops
            // to 0 over 500 ms; the background opacity is written only after that end time.
            for (var ithSinger = 0; ithSinger < duetSingerEndTimes.Count; ithSinger++)
            {
                var singer = frame.Singers[ithSinger];
                var duetSingerEndTime = duetSingerEndTimes[ithSinger];

                var opacity = 1F;
                if (timestamp > duetSingerEndTime)
                {
                    var fadeEndTime = duetSingerEndTime + 500;
                    if (timestamp < fadeEndTime)
                        opacity = 1 - Linear.Instance.Compute(duetSingerEndTime, fadeEndTime, timestamp);
                    else
                        opacity = 0;

                    singer.DuetBackgroundOpacity.Set(opacity);
                }

                singer.Break.Opacity.Set(opacity);
            }

            var duetOpacity = 1F;
            // The shared duet opacity fades in over the first 500 ms and fades out over 500 ms
            // starting 250 ms before the credits. Credits at 60000 give a fade-out from 59750 to
            // 60250.
            var creditsStartTime = Song.Credits.StartTime - 250;

            if (timestamp < 500)
            {
                duetOpacity = Linear.Instance.Compute(0, 500, timestamp);
            }
            else if (timestamp > creditsStartTime)
            {
                var endTimestamp = creditsStartTime + 500;
                if (timestamp > endTimestamp)
                {
                    duetOpacity = 0;
                }
                else
                {
                    duetOpacity = 1 - Linear.Instance.Compute(creditsStartTime, endTimestamp, timestamp);
                }
            }

            frame.DuetOpacity.Set(duetOpacity);
        }

        private void UpdateFrame()
        {
            var timestamp = CurrentTime;
            var numSingers = frame.NumberOfSingers;
            var numLines = frame.MaxLinesDisplayedPerSinger;

            var updatedItems = new bool[numSingers * numLines];
            var items = timeline.GetItems(timestamp);

            KmlDebug.AssertThrow<InvalidOperationException>(items.Count <= numSingers * numLines,
                                         "There are more than '" + numSingers * numLines + "' items in the timeline for the time '" + timestamp + "'.");


            foreach (var item in items)
            {
                var updatedItemIndex = item.SingerIndex*numLines + item.LineIndex;

                updatedItems[updatedItemIndex] = true;
                item.Update(frame, timestamp);
            }

            // Slots that no active item touched are cleared; the cue bar is cleared only if it
            // points at that slot, and the break only with slot 0. The last active slot in order
            // becomes the ball's line.
            for (var i = 0; i < numSingers; i++)
            {
                var singerCurrentLineIndex = -1;
                for (var j = 0; j < numLines; j++)
                {
                    var line = frame.Singers[i].Lines[j];

                    if (!updatedItems[i*numLines + j])
                    {
                        if (frame.Singers[i].CueBar.LineIndex == j) ResetCueBar(frame.Singers[i].CueBar);
                        if (j == 0) ResetBreak(frame.Singers[i].Break);
                        ResetLine(line);
                    }
                    else if (line.IsActive)
                    {
                        singerCurrentLineIndex = j;
                    }
                }

                if (HasBall)
                {
                    UpdateBall(frame.Singers[i].Ball, frame.Singers[i].Lines, singerCurrentLineIndex, timestamp);
                }
            }

            UpdateCredits(timestamp);
            if (IsDuet)
                UpdateDuet(timestamp);
        }
    }
}
