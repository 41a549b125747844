// Stand-in for the tween library (TweenEngine, the maker's fork of the Universal Tween Engine),
// which no registry serves: only what the app calls.

using System;

namespace TweenEngine
{
    /// <summary>
    /// Maps the elapsed part of a tween (0..1) to the part of the way travelled.
    /// </summary>
    public delegate float TweenEquation(float t);

    /// <summary>
    /// Robert Penner's easing equations.
    /// </summary>
    public static class Equations
    {
        public static class Bounce
        {
            public static readonly TweenEquation OUT = t =>
            {
                if (t < 1 / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2 / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            };
        }

        public static class Cubic
        {
            public static readonly TweenEquation OUT = t => (t - 1) * (t - 1) * (t - 1) + 1;
        }

        public static class Quad
        {
            public static readonly TweenEquation OUT = t => -t * (t - 2);

            /// <summary>
            /// The library's default, for tweens given no equation.
            /// </summary>
            public static readonly TweenEquation INOUT = t => t < 0.5f ? 2 * t * t : -2 * t * t + 4 * t - 1;
        }

        public static class Sine
        {
            public static readonly TweenEquation IN = t => 1 - (float)Math.Cos(t * Math.PI / 2);
        }
    }
}
