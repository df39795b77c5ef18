/*
 * Plays one-shot sound effects from a SoundStore asset loaded from Resources/Sound/store, through
 * an AudioSource added to this object. Clips are picked by the integer value of SoundType, so the
 * enum order has to match the store's Clips array.
 */
using Dalronor.Sound;
using RendalioRes;
using UnityEngine;

namespace Dalronor.Game
{
    public class SoundMgr : RSUnitySingleton<SoundMgr>
    {
        public enum SoundType
        {
            /// <summary>
            /// 一般按鈕音效.
            /// </summary>
            Button_Generic,
            /// <summary>
            /// 左切右按鈕音效.
            /// </summary>
            Button_Toggle,
            Move,
            Collect,
            TapToNext,
            CompleteIdle,
            CompleteSFX,
            CompleteDog_01
        }

        /// <summary>
        /// Lazily runs Init when no source exists yet.
        /// </summary>
        public AudioSource Source
        {
            get
            {
                if (m_source == null)
                {
                    Init();
                }
                return m_source;
            }
        }
        /// <summary>
        /// Starts enabled; Pause, Resume and SettingMgr.SFX change it through SetSfxEnable.
        /// </summary>
        private bool m_sfxEnable = true;

        private AudioSource m_source;
        private SoundStore m_store;

        public void Init()
        {
            // Each call adds another AudioSource component and reloads the store.
            m_source = gameObject.AddComponent<AudioSource>();
            m_store = Resources.Load<SoundStore>("Sound/store");
        }

        public void SetSfxEnable(bool enable)
        {
            m_sfxEnable = enable;
            Debug.LogFormat("[SoundMgr] SetSfxEnable() - enable={0}", enable);
        }

        private void PlaySFX(AudioClip clip)
        {
            if (!m_sfxEnable) { return; }
            Source.PlayOneShot(clip);
        }

        public void PlaySFX(SoundType sound)
        {
            // Returns silently until Init has loaded the store; this check comes before Source, so
            // it does not trigger Init.
            if(m_store == null)
            {
                return;
            }
            // Indexed by enum value: Collect is 3, so it plays Clips[3].
            PlaySFX(m_store.Clips[(int)sound]);
        }
    }
}
