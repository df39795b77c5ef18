using UnityEngine;

namespace RendalioRes
{
    /// <summary>
    /// Scene singleton: the scene's component of type T, found or else made on a new game object of
    /// its own. Once it is destroyed, the next use finds or makes it again.
    /// </summary>
    public class RSUnitySingleton<T> : MonoBehaviour where T : Component
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<T>();
                }
                if (m_instance == null)
                {
                    m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return m_instance;
            }
        }
    }
}
