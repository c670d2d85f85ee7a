/*
 * Describes which ship components are allowed: a component type name plus the classification
 * identifiers accepted for it. Two lists compare equal when their types match and this list's
 * classifications include all of the other's, so the comparison is one-directional. The hash uses
 * only the type, which keeps equal lists in the same bucket. Equals(ShipComponent) checks a live
 * component against the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VS.Utility
{

    [Serializable]
    public class ComponentTypeWhiteList : IEquatable<ComponentTypeWhiteList>
    {
        public SerializedTypeReference componentType;
        public List<int> allowedClassifications;

        /// <summary>
        /// Starts the list with the component's own full type name and its single classification.
        /// </summary>
        public ComponentTypeWhiteList(ShipComponent component)
        {
            componentType = new SerializedTypeReference();
            componentType.typeName = component.GetType().FullName;
            allowedClassifications = new List<int>();
            allowedClassifications.Add(component.GetTypeIdentifier());
        }

        public override bool Equals(object obj)
        {
            var other = obj as ComponentTypeWhiteList;
            if (other == null) return false;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            return componentType.GetHashCode();
        }

        public bool Equals(ComponentTypeWhiteList other)
        {
            if (other == null)
            {
                Debug.LogError("Other is null!");
                return false;
            }

            if (ReferenceEquals(this, other)) return true;
            bool allowedClassificationsEquals = true;
            // When either classification list is null, the classifications count as matching and
            // only the type decides.
            if (other.allowedClassifications != null && allowedClassifications != null)
            {
                for (var i = 0; i < other.allowedClassifications.Count; i++)
                {
                    if (!allowedClassifications.Contains(other.allowedClassifications[i]))
                    {
                        allowedClassificationsEquals = false;
                    }
                }
            }
            return componentType.Equals(other.componentType) && allowedClassificationsEquals;
        }

        public bool Equals(ShipComponent other)
        {
            if (other == null) return false;
            // Requires the exact runtime type, so a subclass of the listed type doesn't match.
            return componentType.Type == other.GetType() && allowedClassifications.Contains(other.GetTypeIdentifier());
        }
    }
}
