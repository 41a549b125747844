using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Cyrodor.FileSystem;
using FileInfo = Cyrodor.FileSystem.FileInfo;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// Keyed item collection saved to and loaded from an XML file through the file system.
    /// Subclasses choose the XML shape: the root type written, and how it maps to and from items.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ManagerBaseCollection<T> : IEnumerable<T> where T : IKeyable
    {
        /// <summary>
        /// Items by key
        /// </summary>
        protected readonly Dictionary<string, T> Items = new Dictionary<string, T>();

        /// <summary>
        /// Type given to the XmlSerializer for both Load and Save
        /// </summary>
        protected abstract Type SerializationType { get; }

        /// <summary>
        /// Builds the items from the deserialized root
        /// </summary>
        /// <param name="fileSystem"></param>
        /// <param name="rootValue"></param>
        /// <returns></returns>
        protected abstract T[] GetDeserializedItems(IFileSystem fileSystem, object rootValue);

        /// <summary>
        /// Builds the root to serialize from the items
        /// </summary>
        /// <returns></returns>
        protected abstract object GetObjectToSerialize();

        /// <summary>
        /// Adds an item; a key already present throws.
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            Items.Add(item.Key, item);
        }

        public void Clear()
        {
            Items.Clear();
        }

        /// <summary>
        /// Replaces the items with those of the file. Unreadable XML throws and leaves the items
        /// as they were.
        /// </summary>
        /// <param name="fileSystem"></param>
        /// <param name="file"></param>
        public void Load(IFileSystem fileSystem, FileInfo file)
        {
            XmlSerializer serializer = new XmlSerializer(SerializationType);
            object rootValue;
            using (StringReader stringReader = new StringReader(fileSystem.ReadFileAsString(file)))
            {
                rootValue = serializer.Deserialize(stringReader);
            }

            T[] items = GetDeserializedItems(fileSystem, rootValue);
            Clear();
            // A root without an Items element gives null, read as an empty collection.
            if (items != null)
            {
                foreach (T item in items)
                {
                    Add(item);
                }
            }
        }

        public bool Remove(string key)
        {
            return Items.Remove(key);
        }

        /// <summary>
        /// Writes the items as UTF-8 XML, without a byte order mark so the text reads back as is.
        /// </summary>
        /// <param name="fileSystem"></param>
        /// <param name="file"></param>
        public void Save(IFileSystem fileSystem, FileInfo file)
        {
            XmlSerializer serializer = new XmlSerializer(SerializationType);
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    serializer.Serialize(writer, GetObjectToSerialize());
                }
                fileSystem.WriteFile(file, stream.ToArray());
            }
        }

        public bool TryGetValue(string key, out T item)
        {
            return Items.TryGetValue(key, out item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
