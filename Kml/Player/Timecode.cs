/*
 * Holds the timing of one sung line as start times and durations for an optional break, an
 * optional cue bar, the fade-in, the letter coloring and the fade-out, and derives each end time
 * as start plus duration. StartTime and EndTime bound the whole window in which the line is drawn,
 * and TimelineItem tests timestamps against that window and against each phase. Validate asserts
 * the ordering rules between phases, some of them tied to constants on KmlPlayer.
 */
using System;
using Kml.Utilities;

namespace Kml.Player
{
    ///<summary>
    /// This class contains all the timing information for a line to be sung
    ///</summary>
    public class Timecode
    {
        #region Properties
        /// <summary>
        /// Read only by the text update: between the end of the fade-in and the start of coloring,
        /// the line turns active once the timestamp passes this value.
        /// </summary>
        public int BallStartTime { get; set; }
        public int BreakDuration { get; set; }

        public int BreakEndTime
        {
            get { return BreakStartTime + BreakDuration; }
        }

        public int BreakStartTime { get; set; }
        /// <summary>
        /// Derived so that the cue bar always ends exactly when coloring starts; for example,
        /// CueBarStartTime 4000 and LineColoringStartTime 6000 give a duration of 2000 and an end
        /// time of 6000.
        /// </summary>
        public int CueBarDuration { get { return LineColoringStartTime - CueBarStartTime; } }

        public int CueBarEndTime
        {
            get { return CueBarStartTime + CueBarDuration; }
        }

        public int CueBarStartTime { get; set; }

        public int Duration {
            get { return EndTime - StartTime; } 
        }

        /// <summary>
        /// The line's window ends when its fade-out ends; TimelineItem.CanUpdate excludes this
        /// instant itself.
        /// </summary>
        public int EndTime
        {
            get { return FadeOutEndTime; }
        }

        public int FadeInDuration { get; set; }

        public int FadeInEndTime
        {
            get { return FadeInStartTime + FadeInDuration; }
        }

        public int FadeInStartTime { get; set; }
        public int FadeOutDuration { get; set; }

        public int FadeOutEndTime
        {
            get { return FadeOutStartTime + FadeOutDuration; }
        }

        public int FadeOutStartTime { get; set; }

        /// <summary>
        /// A zero or negative duration means no break, and BreakStartTime is then ignored by
        /// StartTime, Validate, ToString and the break display.
        /// </summary>
        public bool HasBreak
        {
            get { return BreakDuration > 0; }
        }

        /// <summary>
        /// A cue bar starting at 0 counts as absent, because only a positive start time switches it
        /// on.
        /// </summary>
        public bool HasCueBar
        {
            get { return CueBarStartTime > 0; }
        }

        public int LineColoringDuration { get; set; }

        public int LineColoringEndTime
        {
            get { return LineColoringStartTime + LineColoringDuration; }
        }

        public int LineColoringStartTime { get; set; }

        /// <summary>
        /// Earliest moment the line needs updating: a break start wins outright, otherwise the
        /// earlier of the fade-in start and the cue bar start is used. For example, FadeInStartTime
        /// 5000 with CueBarStartTime 4000 gives 4000, and adding a break at 2000 gives 2000.
        /// </summary>
        public int StartTime 
        {
            get 
            {
                if (HasBreak)
                {
                    return BreakStartTime;
                }
                else if (HasCueBar)
                {
                    return Math.Min(FadeInStartTime, CueBarStartTime);
                }
                return FadeInStartTime;
            } 
        }
        #endregion

        public override string ToString()
        {
            string breakTimeCode = "";
            if (HasBreak)
            {
                breakTimeCode = "BreakStartTime: " + BreakStartTime + ", BreakDuration: "
                                + BreakDuration + ", ";
            }

            // generate it only if there is one
            string cueBarTimeCode = "";
            if (HasCueBar)
            {
                cueBarTimeCode = "CueBarStartTime: " + CueBarStartTime + ", CueBarDuration"
                                 + CueBarDuration + ", ";
            }

             return "{" + breakTimeCode + 
                    "FadeInStartTime: " + FadeInStartTime + ", " + 
                    cueBarTimeCode +
                    "FadeInDuration: " + FadeInDuration + ", " +
                    "LineColoringStartTime: " + LineColoringStartTime + ", " +
                    "LineColoringDuration: " + LineColoringDuration + ", " +
                    "FadeOutStartTime: " + FadeOutStartTime + ", " +
                    "FadeOutDuration: " + FadeOutDuration + "}";        
        }

        /// <summary>
        /// Each rule goes through KmlDebug.AssertThrow with InvalidOperationException. Together
        /// they require non-negative starts, positive fade durations, a fade-in that ends no later
        /// than coloring starts, and fixed spacing before coloring for the break and the cue bar.
        /// </summary>
        public void Validate()
        {
            if (HasBreak)
            {
                KmlDebug.AssertThrow<InvalidOperationException>(BreakStartTime >= 0,
                    "BreakStartTime must be greater or equal than 0");
                // The break must start at least PAGE_WAIT_FOR_BREAK before coloring begins.
                KmlDebug.AssertThrow<InvalidOperationException>(
                        BreakStartTime <= LineColoringStartTime - KmlPlayer.PAGE_WAIT_FOR_BREAK,
                        "BreakStartTime must be smaller than LineColoringStartTime");
            }

            if (HasCueBar)
            {
                KmlDebug.AssertThrow<InvalidOperationException>(CueBarStartTime >= 0,
                    "CueBarStartTime must be greater or equal than 0");
                // This is an equality, not a bound: because CueBarDuration is derived from the
                // coloring start, every valid cue bar lasts exactly CUE_BAR_DURATION.
                KmlDebug.AssertThrow<InvalidOperationException>(
                        CueBarStartTime == LineColoringStartTime - KmlPlayer.CUE_BAR_DURATION,
                    "CueBarStartTime must be smaller than FadeInStartTime - " + KmlPlayer.CUE_BAR_DURATION);
            }

            KmlDebug.AssertThrow<InvalidOperationException>(FadeInStartTime >= 0,
                "FadeInStartTime must be greater or equal than 0");
            KmlDebug.AssertThrow<InvalidOperationException>(FadeInDuration > 0,
                "FadeInDuration must be greater than 0");

            KmlDebug.AssertThrow<InvalidOperationException>(LineColoringStartTime >= FadeInEndTime,
                "LineColoringStartTime must be greater or equal than FadeInEndTime");

            KmlDebug.AssertThrow<InvalidOperationException>(FadeOutDuration > 0,
                "FadeOutDuration must be greater than 0");
        }
    }
}
