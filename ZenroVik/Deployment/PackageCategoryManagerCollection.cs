using System;
using System.Collections.Generic;
using System.Linq;
using Cyrodor.FileSystem;
using ZenroVik.Network.DataSources;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// The song categories by key, saved as a Root of CategoryPackageDs (the package category
    /// status file): each category lists its packages by key.
    /// </summary>
    public class PackageCategoryManagerCollection : ManagerBaseCollection<Category<Package>>
    {
        /// <summary>
        /// Packages the category keys are resolved against; it must be loaded first.
        /// </summary>
        public PackageManagerCollection PkgManager { get; set; }

        /// <summary>
        /// Serialization type
        /// </summary>
        protected override Type SerializationType
        {
            get { return typeof (Root<CategoryPackageDs>); }
        }

        public IList<Category<Package>> GetCategories()
        {
            return Items.Values.ToList();
        }

        /// <summary>
        /// Deserialization method; a package key that PkgManager does not hold is left out.
        /// </summary>
        /// <param name="fileSystem"></param>
        /// <param name="rootValue"></param>
        /// <returns></returns>
        protected override Category<Package>[] GetDeserializedItems(IFileSystem fileSystem, object rootValue)
        {
            CategoryPackageDs[] items = ((Root<CategoryPackageDs>) rootValue).Items;
            if (items == null)
            {
                return null;
            }
            return items.Select(item =>
            {
                Category<Package> category = new Category<Package>(item.Key, item.Weight, item.Name);
                foreach (string packageKey in item.PackageKeys ?? new string[0])
                {
                    Package package = PkgManager.GetPackageFromKey(packageKey);
                    if (package != null)
                    {
                        category.Items.Add(package);
                    }
                }
                return category;
            }).ToArray();
        }

        /// <summary>
        /// Serialize method
        /// </summary>
        /// <returns></returns>
        protected override object GetObjectToSerialize()
        {
            return new Root<CategoryPackageDs>
            {
                Items = Items.Values.Select(category => new CategoryPackageDs
                {
                    Key = category.Key,
                    Name = category.Name,
                    PackageKeys = category.Items.Select(package => package.Key).ToArray(),
                    Weight = category.Weight
                }).ToArray()
            };
        }
    }
}
