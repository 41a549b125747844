/*
 * Player settings with defaults set in the constructor: four lines per singer for both solo and
 * duet songs, and EaseInOutCubic as the ball interpolator.
 */
using Kml.Player.Interpolation;

namespace Kml.Player
{
    public class KmlPlayerConfig
    {
        public IInterpolation BallInterpolator { get; set; }

        public int NumberOfLinesForDuet { get; set; }

        public int NumberOfLinesForSolo { get; set; }

        public KmlPlayerConfig()
        {
            NumberOfLinesForSolo = 4;
            NumberOfLinesForDuet = 4;
            BallInterpolator = EaseInOutCubic.Instance;
        }
    }
}
