/*
 * A stateless singleton that the cubic ease and the player's fades build on: it asserts the
 * interval is ordered, clamps both ends, and otherwise divides elapsed time by the interval
 * length.
 */
using Kml.Utilities;

namespace Kml.Player.Interpolation
{
    /// <summary>
    /// Maps a time to a 0..1 ratio, clamped outside the interval.
    /// </summary>
    public class Linear : IInterpolation
    {
        private Linear() { }

        public static readonly Linear Instance = new Linear();

        public float Compute(int timeInitial, int timeFinal, int currentTime)
        {
            KmlDebug.AssertThrow<System.ArgumentException>(timeInitial <= timeFinal, "timeFinal cannot be smaller than timeInitial");

            if (currentTime < timeInitial)
            {
                return 0;
            }

            // Because this check comes first, an empty interval (timeInitial equal to timeFinal)
            // returns 0 or 1 and never reaches the division by zero below.
            if (currentTime >= timeFinal)
            {
                return 1;
            }

            // The cast comes before the division so it is not integer division. Example:
            // 1000..1400 at time 1100 gives 100/400 = 0.25.
            return (float) (currentTime - timeInitial) / (timeFinal - timeInitial);
        }
    }
}
