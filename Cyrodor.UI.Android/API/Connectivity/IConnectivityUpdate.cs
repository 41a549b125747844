namespace Cyrodor.UI.Android.API.Connectivity
{
    /// <summary>
    /// IConnectivityUpdate interface.
    /// </summary>
    public interface IConnectivityUpdate
    {
        /// <summary>
        /// Raises the connectivity status changed event.
        /// </summary>
        void OnConnectivityStatusChanged();
    }
}
