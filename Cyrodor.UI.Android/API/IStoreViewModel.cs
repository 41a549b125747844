using System;
using CyrodorUI = Cyrodor.UI.Core;

namespace Cyrodor.UI.Android.API
{
    /// <summary>
    /// IStoreViewModel interface.
    /// </summary>
    public interface IStoreViewModel
    {
        /// <summary>
        /// Creates the view model.
        /// </summary>
        /// <returns>The view model.</returns>
        /// <param name="key">Key.</param>
        /// <param name="viewModelType">View model type.</param>
        CyrodorUI.ViewModel CreateViewModel(string key, Type viewModelType);

        /// <summary>
        /// Gets the view model from the identifier.
        /// </summary>
        /// <returns>The view model.</returns>
        /// <param name="key">Key.</param>
        CyrodorUI.ViewModel GetViewModel(string key);

        /// <summary>
        /// Removes the view model identified by its key.
        /// </summary>
        /// <param name="key">Key.</param>
        void RemoveViewModel(string key);
    }
}
