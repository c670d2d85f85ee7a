/*
 * Keeps ship components in a tree of scriptable objects, each with a parent and an ordered
 * children list. Over that tree it sums mass, stores locations as lists of child indices, and
 * saves and loads a binary layout through Write and ReadShipComponent. AddChild calls SetParent,
 * which first detaches the child from its old parent, so the two links stay in step. Copies are
 * cloned from assets looked up by id in Engine.inst.componentDictionary and recorded in
 * Engine.inst.componentInstances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VS.Assets;
using VS.Ships;
using VS.UI;
using VS.Weapons;

namespace VS
{
    [Serializable]
    public class ShipComponent : DictionarizedSerializedScriptableObject
    {
        public static List<Type> nonMoveableComponentTypes = new List<Type>()
        {
            typeof(WeaponMount),
        };

        /// <summary>
        /// Types whose loaded entries are the shared dictionary asset itself rather than a fresh
        /// copy; see ReadShipComponent.
        /// </summary>
        public static List<Type> referenceTypes = new List<Type>()
        {
            typeof(Ammo),
        };

        public ShipBehaviour ship;
        [SerializeField]
        protected ShipComponent parent;
        public ContextMenuData contextMenu;
        public List<ShipComponent> children;
        public Sprite icon;
        public float mass = 10;
        public uint maxStackSize = 1;

        /// <summary>
        /// Returns child indices from this component up toward the root, deepest first; a root
        /// gives an empty list. Example: root.children[2].children[0] = this gives [0, 2].
        /// PathToString and ResolvePathHere descend taking path[0] first, so a path from here is
        /// reversed before being resolved.
        /// </summary>
        public List<int> GetPath()
        {
            List<int> path = new List<int>();
            var currComponent = this;

            while (currComponent != null)
            {
                if (currComponent.parent == null)
                {
                    break;
                }

                var index = currComponent.parent.children.IndexOf(currComponent);

                // A child missing from its parent's list stops the walk and returns the partial
                // path gathered so far.
                if (index < 0)
                {
                    Debug.LogError(currComponent.name + " is not contained within it's parent " + currComponent.parent.name);
                    break;
                }

                path.Add(index);

                if (currComponent.GetType() == typeof(Inventory))
                {
                    Debug.Log("Top ist inventory");
                }

                currComponent = currComponent.parent;
            }

            return path;
        }

        /// <summary>
        /// Descends from resolveOn, joining names with the platform path separator, giving for
        /// example "Hull/Mount"; an index out of range throws.
        /// </summary>
        public static string PathToString(List<int> path, ShipComponent resolveOn)
        {
            var pathText = string.Empty;

            var currComponent = resolveOn;

            for (int i = 0; i < path.Count; i++)
            {
                var deeper = currComponent.children[path[i]];

                pathText = Path.Combine(pathText, deeper.name);

                currComponent = deeper;
            }

            return pathText;
        }

        /// <summary>
        /// Indices are applied top-down; an empty path returns this.
        /// </summary>
        public ShipComponent ResolvePathHere(List<int> path)
        {
            var currComponent = this;

            for (int i = 0; i < path.Count; i++)
            {
                currComponent = currComponent.children[path[i]];
            }

            return currComponent;
        }

        public ShipComponent Parent => parent;

        public static ShipComponent GetByID(string id)
        {
            return Engine.inst.componentDictionary.Get(id);
        }

        new void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Unlike CreateInstanceFrom, the new instance is not added to componentInstances.
        /// </summary>
        public static ShipComponent Create<T>(ShipBehaviour ship, ShipComponent parent) where T : ShipComponent
        {
            // Init is found through reflection by name and by the (ship, parent) overload's
            // parameters, as Init has two overloads.
            T instance = CreateInstance<T>();
            var method = instance.GetType().GetMethod("Init", new[] { typeof(ShipBehaviour), typeof(ShipComponent) });
            method.Invoke(instance, new object[] { ship, parent });
            Debug.Log("CREATED: " + instance.name);
            return instance;
        }

        /// <summary>
        /// Clones through Object.Instantiate and registers the clone; this overload keeps the
        /// caller's static type.
        /// </summary>
        public static T CreateInstanceFrom<T>(T original) where T : ShipComponent
        {
            var clone = Instantiate(original);
            Engine.inst.componentInstances.Add(clone);
            return clone;
        }

        public static ShipComponent CreateInstanceFrom(ShipComponent original)
        {
            ShipComponent clone = Instantiate(original);
            Engine.inst.componentInstances.Add(clone);
            return clone;
        }

        /// <summary>
        /// Only detaches from the old parent; it does not add itself to the new parent's children,
        /// which AddChild does.
        /// </summary>
        public virtual void SetParent(ShipComponent parent)
        {
            if (this.parent != parent && this.parent != null)
            {
                this.parent.RemoveChild(this);
            }

            this.parent = parent;
        }

        public virtual bool AddChild(ShipComponent newChild)
        {
            if (newChild == null)
            {
                return false;
            }

            // Refuses duplicates with false. SetParent runs before the add, so the child leaves
            // its old parent's list first.
            var existingChildIndex = children.IndexOf(newChild);

            if (existingChildIndex < 0)
            {
                newChild.SetParent(this);
                Debug.Log("ADDCHILD1! - " + children.Count + " to " + name);
                children.Add(newChild);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Logs an error and returns false when absent; the child's parent field is left unchanged
        /// either way.
        /// </summary>
        public virtual bool RemoveChild(ShipComponent child)
        {
            Debug.Log("Removing child " + child + " from " + name);
            var existingChildIndex = children.IndexOf(child);

            if (existingChildIndex >= 0)
            {
                children.RemoveAt(existingChildIndex);
                return true;
            }

            Debug.LogError(name + " has no " + child.name);
            return false;
        }

        /// <summary>
        /// Own mass plus every descendant's: a 10 hull with a 5 child that holds a 2 child totals
        /// 17.
        /// </summary>
        public float GetTotalMass()
        {
            float m = mass;
            foreach (ShipComponent item in children)
            {
                m += GetMassRecursive(item);
            }
            return m;
        }

        float GetMassRecursive(ShipComponent child)
        {
            float m = child.mass;
            foreach (ShipComponent item in child.children)
            {
                m += GetMassRecursive(item);
            }
            return m;
        }

        public virtual void _Update(float time)
        {
        }

        public virtual void Init(ShipBehaviour ship, ShipComponent parent)
        {
            this.ship = ship;
            this.parent = parent;
        }

        public virtual void Init(ShipBehaviour ship, Heat.HeatData data)
        {
            this.ship = ship;
        }

        public virtual int GetTypeIdentifier()
        {
            return 0;
        }

        /// <summary>
        /// Each node is written as its id string, a child count, then each child in order,
        /// depth-first. The writer is not disposed, which would close the shared stream.
        /// </summary>
        public virtual void Write(Stream stream)
        {
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(SerializedID);

            bw.Write(children.Count);

            for (int i = 0; i < children.Count; i++)
            {
                children[i].Write(stream);
            }
        }

        /// <summary>
        /// Reads one node in the layout Write produced, recursing for the children, so the stream
        /// is left just past the whole subtree.
        /// </summary>
        public static ShipComponent ReadShipComponent(Stream stream)
        {
            BinaryReader br = new BinaryReader(stream);

            string id = br.ReadString();
            
            // As a bought item is, a component of a type that is not a reference type is a new
            // instance, so the shared asset is not put in (or parented to) the inventory.
            ShipComponent component = GetByID(id);
            if (!referenceTypes.Contains(component.GetType()))
            {
                component = CreateInstanceFrom(component);
                // The copy holds the saved children only, not also those it copied from the asset.
                component.children.Clear();
            }

            int componentsCount = br.ReadInt32();

            for (int i = 0; i < componentsCount; i++)
            {
                ShipComponent child = ReadShipComponent(stream);
                // A reference type is the shared asset itself, whose own children were saved: they
                // are read past, not added to it again.
                if (!referenceTypes.Contains(component.GetType()))
                    component.children.Add(child);
            }

            return component;
        }
    }
}
