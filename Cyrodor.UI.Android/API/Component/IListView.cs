using Android.Widget;
using Cyrodor.UI.Core.Component;
using System.Linq.Expressions;

namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// IListView interface.
    /// </summary>
    public interface IListView : IStingrayList
    {
        /// <summary>
        /// Adapter to bound with this list.
        /// </summary>
        /// <value>list adapter.</value>
        IListAdapter Adapter { get; set; }
    }
}
