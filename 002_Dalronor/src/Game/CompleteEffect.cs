/*
 * Spawns an effect that removes itself. Play loads the prefab once into a static cache and
 * instantiates an active copy. Start records the spawn time, and Update destroys the object once
 * more than Life seconds (4 by default) have passed.
 */
using UnityEngine;

namespace Dalronor.Game
{
    public class CompleteEffect : MonoBehaviour
    {
        public float Life = 4f;

        private bool m_play;
        private float m_playStartTime = 0f;

        
        private static CompleteEffect m_cache;
        public static void Play()
        {
            if (m_cache == null)
                m_cache = Resources.Load<CompleteEffect>("Effect/eff_complete");
            if (m_cache == null) return;

            GameObject.Instantiate(m_cache).gameObject.SetActive(true);
        }

        void Start()
        {
            m_play = true;
            m_playStartTime = Time.time;
        }

        void Update()
        {
            if (m_play)
            {
                if (Time.time - m_playStartTime > this.Life)
                {
                    Destroy();
                }
            }
        }

        public void Destroy()
        {
            m_play = false;
            // Can also be called directly to remove the effect before Life runs out.
            GameObject.Destroy(this.gameObject);
        }
    }
}
