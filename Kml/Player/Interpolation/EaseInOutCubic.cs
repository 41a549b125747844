/*
 * Eases progress with a cubic curve that is slow at both ends and fastest mid-way. Compute passes
 * the three timestamps to Linear and reshapes its result, and the shared Instance holds the one
 * object the private constructor allows.
 */
namespace Kml.Player.Interpolation
{
    public class EaseInOutCubic : IInterpolation
    {
        public float Compute(int timeInitial, int timeFinal, int currentTime)
        {
            var unitValue = Linear.Instance.Compute(timeInitial, timeFinal, currentTime);
            return ComputeCubicInOut(unitValue);
        }

        private static float ComputeCubicInOut(float t)
        {
            // Doubling t splits the curve at 0.5. For t = 0.25 the doubled value is 0.5, so the
            // result is 0.5*0.125 = 0.0625; both halves give 0.5 at t = 0.5.
            if ((t *= 2f) < 1.0f)
            {
                return 0.5f * t * t * t;
            }
            else
            {
                // Example: for t = 0.75 the doubled value is 1.5, so t - 2 = -0.5 and the result
                // is 0.5*(-0.125+2) = 0.9375.
                t -= 2f;
                return 0.5f * (t * t * t + 2f);
            }
        }

        private EaseInOutCubic() { }

        public static EaseInOutCubic Instance = new EaseInOutCubic();
    }
}
