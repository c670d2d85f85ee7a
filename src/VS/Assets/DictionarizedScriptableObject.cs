using System;
using System.Collections.Generic;
using UnityEngine;

namespace VS.Assets
{
    /// <summary>
    /// Static registry of enabled assets keyed "TypeName:assetName". The runtime type's short name
    /// is used, without its namespace.
    /// </summary>
    [Serializable]
    public class DictionarizedScriptableObject : ScriptableObject
    {
        public static Dictionary<string, DictionarizedScriptableObject> dictionary;

        public DictionarizedScriptableObject()
        {
        }

        /// <summary>
        /// Creates the shared registry on first enable. The lookups below throw if no asset has
        /// been enabled yet.
        /// </summary>
        protected void OnEnable()
        {
            if (DictionarizedScriptableObject.dictionary == null)
            {
                DictionarizedScriptableObject.dictionary = new Dictionary<string, DictionarizedScriptableObject>();
            }
            string name = string.Concat(base.GetType().Name, ":", base.name);
            // First registration wins; a later asset with the same key is not stored.
            if (!DictionarizedScriptableObject.dictionary.ContainsKey(name))
            {
                DictionarizedScriptableObject.dictionary.Add(name, this);
            }
        }

        public static List<DictionarizedScriptableObject> GetByType(Type type)
        {
            List<DictionarizedScriptableObject> dictionarizedScriptableObjects = new List<DictionarizedScriptableObject>();
            Dictionary<string, DictionarizedScriptableObject>.Enumerator enumerator = DictionarizedScriptableObject.dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, DictionarizedScriptableObject> current = enumerator.Current;
                // The type part of the key must match whole. Subclass assets are keyed by their own
                // type name, so asking for a base type does not find them.
                if (current.Key.StartsWith(type.Name + ":"))
                {
                    dictionarizedScriptableObjects.Add(current.Value);
                }
            }
            return dictionarizedScriptableObjects;
        }

        public static DictionarizedScriptableObject GetByName(string name)
        {
            Dictionary<string, DictionarizedScriptableObject>.Enumerator enumerator = DictionarizedScriptableObject.dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, DictionarizedScriptableObject> current = enumerator.Current;
                // The name part of the key must match whole. With several types holding that name,
                // the result depends on dictionary enumeration order.
                if (current.Key.EndsWith(":" + name))
                {
                    return current.Value;
                }
            }
            return null;
        }

        public static DictionarizedScriptableObject GetByFullName(string name)
        {
            Dictionary<string, DictionarizedScriptableObject>.Enumerator enumerator = DictionarizedScriptableObject.dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, DictionarizedScriptableObject> current = enumerator.Current;
                // Exact key comparison, such as "Weapon:Laser".
                if (current.Key == name)
                {
                    return current.Value;
                }
            }
            return null;
        }

        public string GetFullName()
        {
            return string.Concat(base.GetType().Name, ":", base.name);
        }

        /// <summary>
        /// Returns the registered asset with o's key. This can be a different instance than o when
        /// another asset took that key first.
        /// </summary>
        public static DictionarizedScriptableObject Get(DictionarizedScriptableObject o)
        {
            string str = string.Concat(o.GetType().Name, ":", o.name);
            Dictionary<string, DictionarizedScriptableObject>.Enumerator enumerator = DictionarizedScriptableObject.dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, DictionarizedScriptableObject> current = enumerator.Current;
                if (current.Key == str)
                {
                    return current.Value;
                }
            }
            return null;
        }
    }
}
