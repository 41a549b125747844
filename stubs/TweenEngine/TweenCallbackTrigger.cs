// Stand-in for the tween library (TweenEngine, the maker's fork of the Universal Tween Engine),
// which no registry serves: only what the app calls.

namespace TweenEngine
{
    /// <summary>
    /// The moment of a tween's life a callback hears about: like the library by default, tweens
    /// here report only COMPLETE.
    /// </summary>
    public enum TweenCallbackTrigger
    {
        COMPLETE
    }

    /// <summary>
    /// Called by a tween with the moment reached.
    /// </summary>
    public delegate void TweenCallback(TweenCallbackTrigger trigger);
}
