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
            string key = string.Concat(base.GetType().Name, ":", base.name);
            // First registration wins; a later asset with the same key is not stored.
            if (!DictionarizedScriptableObject.dictionary.ContainsKey(key))
            {
                DictionarizedScriptableObject.dictionary.Add(key, this);
            }
        }

        public static List<DictionarizedScriptableObject> GetByType(Type type)
        {
            List<DictionarizedScriptableObject> dictionarizedScriptableObjects = new List<DictionarizedScriptableObject>();
            foreach (KeyValuePair<string, DictionarizedScriptableObject> entry in DictionarizedScriptableObject.dictionary)
            {
                // The type part of the key must match whole. Subclass assets are keyed by their own
                // type name, so asking for a base type does not find them.
                if (entry.Key.StartsWith(type.Name + ":"))
                {
                    dictionarizedScriptableObjects.Add(entry.Value);
                }
            }
            return dictionarizedScriptableObjects;
        }

        public static DictionarizedScriptableObject GetByName(string name)
        {
            foreach (KeyValuePair<string, DictionarizedScriptableObject> entry in DictionarizedScriptableObject.dictionary)
            {
                // The name part of the key must match whole. With several types holding that name,
                // the result depends on dictionary enumeration order.
                if (entry.Key.EndsWith(":" + name))
                {
                    return entry.Value;
                }
            }
            return null;
        }

        public static DictionarizedScriptableObject GetByFullName(string name)
        {
            foreach (KeyValuePair<string, DictionarizedScriptableObject> entry in DictionarizedScriptableObject.dictionary)
            {
                // Exact key comparison, such as "Weapon:Laser".
                if (entry.Key == name)
                {
                    return entry.Value;
                }
            }
            return null;
        }

        public string GetFullName()
        {
            return string.Concat(base.GetType().Name, ":", base.name);
        }

        /// <summary>
        /// Returns the registered asset with the given asset's key. This can be a different instance
        /// than the given one when another asset took that key first.
        /// </summary>
        public static DictionarizedScriptableObject Get(DictionarizedScriptableObject asset)
        {
            string key = string.Concat(asset.GetType().Name, ":", asset.name);
            foreach (KeyValuePair<string, DictionarizedScriptableObject> entry in DictionarizedScriptableObject.dictionary)
            {
                if (entry.Key == key)
                {
                    return entry.Value;
                }
            }
            return null;
        }
    }
}
