namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// Implemented by components whose user interaction can be switched on and off.
    /// </summary>
    public interface IEnableUserInteraction
    {
        /// <summary>
        /// Change the status of the user interaction allowance.
        /// </summary>
        /// <value><c>true</c> if enable user interaction is true; otherwise, <c>false</c>.</value>
		bool EnableUserInteraction { get; set; }
    }
}
