namespace Kml.Player.Interpolation
{
    public interface IInterpolation
    {
        /// <summary>
        /// Compute value wanted for the provided options.
        /// </summary>
        /// <param name="timeInitial">First timestamp</param>
        /// <param name="timeFinal">Last timestamp</param>
        /// <param name="currentTime">Timestamp being requested to be computed</param>
        float Compute(int timeInitial, int timeFinal, int currentTime);
    }
}
