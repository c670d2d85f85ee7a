/*
 * Extension helpers that act on whole GameObject hierarchies. They set a layer on every object
 * below a root, either directly or through a caller's LayerAction that receives each object and
 * the layer, and they destroy or clear children. The layer walks visit a parent before its
 * children, in child-index order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VS.Utility.GameObjects
{
    public static class GameObjectExtensions
    {
        public delegate void LayerAction(GameObject go, int layer);

        public static void SetLayerDownwards(this GameObject gameObject, int layer)
        {
            SetLayerDownwardsRecursive(gameObject.transform, layer);
        }

        public static void SetLayerDownwards(this GameObject gameObject, int layer, LayerAction action)
        {
            SetLayerDownwardsRecursive(gameObject.transform, layer, action);
        }

        private static void SetLayerDownwardsRecursive(Transform t, int layer)
        {
            t.gameObject.layer = layer;
            for (var i = 0; i < t.childCount; i++)
            {
                SetLayerDownwardsRecursive(t.GetChild(i), layer);
            }
        }

        /// <summary>
        /// The action alone decides what happens to each object; this overload never assigns the
        /// layer itself.
        /// </summary>
        private static void SetLayerDownwardsRecursive(Transform t, int layer, LayerAction action)
        {
            action(t.gameObject, layer);
            for (var i = 0; i < t.childCount; i++)
            {
                SetLayerDownwardsRecursive(t.GetChild(i), layer, action);
            }
        }

        public static void DestroyAllWith(this GameObject gameObject, System.Predicate<GameObject> condition)
        {
            DestroyAllWithRecursive(gameObject.transform, condition);
        }

        /// <summary>
        /// Works post-order: children are handled before their parent is tested, and a true result
        /// makes the caller destroy this object. The root's own result is ignored, so the root
        /// always survives. Because Object.Destroy is deferred to the end of the frame, childCount
        /// and indices don't shift during the loop.
        /// </summary>
        private static bool DestroyAllWithRecursive(Transform t, System.Predicate<GameObject> condition)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i);
                if (DestroyAllWithRecursive(child, condition))
                {
                    Object.Destroy(child.gameObject);
                }
            }

            if (condition(t.gameObject))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Object.Destroy defers removal, so the children stay in place while the indexed loop
        /// runs.
        /// </summary>
        public static void ClearChildren(this Transform t)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                Object.Destroy(t.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// DestroyImmediate removes the child at once, so index 0 is always the next child and the
        /// loop ends when none remain.
        /// </summary>
        public static void ClearChildren(this RectTransform t)
        {
            while (t.childCount > 0)
            {
                Object.DestroyImmediate(t.GetChild(0).gameObject);
            }
        }
    }
}
