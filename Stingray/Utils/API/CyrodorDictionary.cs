using System.Collections.Generic;

namespace Stingray.Utils.API
{
    /// <summary>
    /// The framework's dictionary, created through ObjectFactory; it adds nothing to Dictionary.
    /// </summary>
    public class CyrodorDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
