using System.Collections.Generic;
using System.Collections.Specialized;

namespace Stingray.Utils.API
{
    /// <summary>
    /// A list that a view model exposes: readable by index, and raising CollectionChanged when
    /// its content changes, so that a collection binding can follow it.
    /// </summary>
    public interface IReadOnlyStingrayList<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
    }
}
