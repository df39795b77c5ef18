using UnityEngine;

namespace RendalioRes
{
    public static class RSExtensions
    {
        /// <summary>
        /// The game object's component of type T, added when it has none.
        /// </summary>
        public static T CheckOrAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// The component's transform as a RectTransform, or null on a non-UI object.
        /// </summary>
        public static RectTransform rectTransform(this Component component)
        {
            return component.transform as RectTransform;
        }
    }
}
