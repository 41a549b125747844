using System.Collections.Generic;
using System.Linq;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// A category item manager
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Category<T> : IKeyable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key"></param>
        /// <param name="weight"></param>
        /// <param name="name"></param>
        public Category(string key, int weight, string name)
        {
            Key = key;
            Weight = weight;
            Name = name;
            // Items starts as an empty list and has a private setter, so it is never null for a
            // category built through this constructor.
            Items = new List<T>();
        }

        /// <summary>
        /// List of items
        /// </summary>
        public IList<T> Items { get; private set; }

        /// <summary>
        /// Key to retrieve the category
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Weight (default value)
        /// </summary>
        public int Weight { get; private set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; private set; }
    }

    /// <summary>
    /// CategoryManager Collection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CategoryManagerCollection<T> : ManagerBaseCollection<Category<T>>
    {
        /// <summary>
        /// Serialization type
        /// </summary>
        protected override System.Type SerializationType
        {
            // This type must match the object built by GetObjectToSerialize and the cast in
            // GetDeserializedItems, so that saving and loading use the same XML shape.
            get { return typeof (Root<Category<T>>); }
        }

        /// <summary>
        /// Deserialization method
        /// </summary>
        /// <param name="fileSystem"></param>
        /// <param name="rootValue"></param>
        /// <returns></returns>
        protected override Category<T>[] GetDeserializedItems(Cyrodor.FileSystem.IFileSystem fileSystem, object rootValue)
        {
            // The root must be the Root<Category<T>> type named by SerializationType, or this cast
            // throws.
            return ((Root<Category<T>>) rootValue).Items;
        }

        /// <summary>
        /// Serialize method
        /// </summary>
        /// <returns></returns>
        protected override object GetObjectToSerialize()
        {
            // Only the collection's values are written. Each Category carries its own Key, so the
            // keys can be rebuilt from the items on load.
            return new Root<Category<T>>
            {
                Items = Items.Values.ToArray()
            };
        }
    }

    /// <summary>
    /// Root object to deserialize
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("Root")]
    public class Root<T>
    {
        /// <summary>
        /// Array of items
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("Items")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Item")]
        public T[] Items { get; set; }
    }
}
