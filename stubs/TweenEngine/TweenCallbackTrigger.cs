// Stand-in for the tween library (TweenEngine, the maker's fork of the Universal Tween Engine),
// which no registry serves: only what the app calls.

namespace TweenEngine
{
    /// <summary>
    /// Moments of a tween's life a callback can hear about; like the library by default, tweens
    /// here report only COMPLETE.
    /// </summary>
    public enum TweenCallbackTrigger
    {
        BEGIN,
        START,
        END,
        COMPLETE
    }

    /// <summary>
    /// Called by a tween with the moment reached.
    /// </summary>
    public delegate void TweenCallback(TweenCallbackTrigger trigger);
}
