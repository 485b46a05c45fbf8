/*
 * Stand-in for the host's Dynamic Data Store: one store per type, kept in memory for the life of
 * the process. A save gives a new object an Identity and replaces the stored one with the same
 * Identity; stores keep and hand out copies, so changing a loaded object changes nothing stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Data
{
    public class Identity
    {
        public Guid ExternalId { get; set; }

        public static Identity NewIdentity()
        {
            return new Identity { ExternalId = Guid.NewGuid() };
        }

        public override bool Equals(object obj)
        {
            var other = obj as Identity;
            return other != null && other.ExternalId == ExternalId;
        }

        public override int GetHashCode()
        {
            return ExternalId.GetHashCode();
        }
    }
}

namespace EPiServer.Data.Dynamic
{
    public interface IDynamicData
    {
        Identity Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public bool AutomaticallyCreateStore { get; set; }

        public bool AutomaticallyRemapStore { get; set; }
    }

    public class DynamicDataStoreFactory
    {
        private readonly Dictionary<Type, DynamicDataStore> _stores = new Dictionary<Type, DynamicDataStore>();

        public static DynamicDataStoreFactory Instance { get; } = new DynamicDataStoreFactory();

        public DynamicDataStore GetStore<T>()
        {
            return GetStore(typeof(T));
        }

        /// <summary>
        /// A type with no store gets a new empty one here, whatever its EPiServerDataStore
        /// attribute says; the host's factory gives null for a type whose store was never created.
        /// </summary>
        public DynamicDataStore GetStore(Type type)
        {
            lock (_stores)
            {
                DynamicDataStore store;
                if (!_stores.TryGetValue(type, out store))
                {
                    _stores[type] = store = new DynamicDataStore();
                }
                return store;
            }
        }
    }

    public class DynamicDataStore
    {
        private readonly List<IDynamicData> _items = new List<IDynamicData>();

        public IEnumerable<T> LoadAll<T>()
        {
            lock (_items)
            {
                return _items.Select(Copy).Cast<T>().ToList();
            }
        }

        public Identity Save(IDynamicData value)
        {
            lock (_items)
            {
                value.Id = value.Id ?? Identity.NewIdentity();
                Delete(value.Id);
                _items.Add(Copy(value));
                return value.Id;
            }
        }

        public void Delete(Identity id)
        {
            lock (_items)
            {
                _items.RemoveAll(item => id.Equals(item.Id));
            }
        }

        private static IDynamicData Copy(IDynamicData value)
        {
            var copy = (IDynamicData)Activator.CreateInstance(value.GetType());
            foreach (var property in value.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite))
            {
                property.SetValue(copy, property.GetValue(value));
            }
            return copy;
        }
    }
}
