/*
 * Navigation root controller whose only change is to return zero from GetAnimation for every
 * direction, incoming and outgoing alike.
 */
using Android.Support.V4.App;
using Android.Widget;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Core.Component;

namespace ZenroVik.Android
{
    public class KaraokeNavigationRootController : StingrayNavigationRootController
    {
        protected override int GetAnimation(AnimationDirection direction, bool inAnim)
        {
            return 0;
        }
    }
}
