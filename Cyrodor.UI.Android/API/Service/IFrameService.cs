using Android.Views;

namespace Cyrodor.UI.Android.API.Service
{
    /// <summary>
    /// Service to retrieve main view container for the application.
    /// </summary>
    public interface IFrameService
    {
        /// <summary>
        /// The containers the application uses for its main view, extra views and context menu.
        /// </summary>
        ViewGroup ContextMenu { get; }

        ViewGroup ContextMenuContainer { get; }

        ViewGroup MainView { get; }

        ViewGroup ViewContainer { get; }
        
        ViewGroup ExtraViewContainer { get; }
    }
}
