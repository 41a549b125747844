using System.Collections.Generic;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A parallax view's data: a value (an offset or a position) that goes linearly from the first
    /// to the second number of fromTo as the menu scroll goes from 0 to maxScroll.
    /// </summary>
    internal sealed class ParallaxRange
    {
        private readonly int maxScroll;
        private readonly List<int> fromTo;

        public ParallaxRange(int maxScroll, List<int> fromTo)
        {
            this.maxScroll = maxScroll;
            this.fromTo = fromTo;
        }

        public float ValueAt(int scrollY)
        {
            // A menu that cannot scroll (maxScroll 0) keeps the start value.
            float ratio = maxScroll > 0 ? (float)scrollY / maxScroll : 0f;
            return fromTo[0] + (fromTo[1] - fromTo[0]) * ratio;
        }
    }
}
