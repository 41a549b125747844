using System;
using Cyrodor.Threading.Core;

namespace TweenEngine
{
    /// <summary>
    /// Runs tweens frame by frame on the UI thread.
    /// </summary>
    public interface IStingrayTweenSystem
    {
        /// <summary>
        /// The queue the frames run on; it must be set before the first tween is added.
        /// </summary>
        IUIThreadQueue UIThreadQueue { get; set; }

        /// <summary>
        /// Starts running the tween from the next frame.
        /// </summary>
        void AddTween(Tween tween);

        /// <summary>
        /// Tweens on targets of this type, or of a type deriving from it, read and write their
        /// values through this accessor.
        /// </summary>
        void RegisterAccessor(Type type, TweenAccessor accessor);
    }
}
