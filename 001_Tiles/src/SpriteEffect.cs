/*
 * Plays a one-shot or looping frame animation on a SpriteRenderer, timed from the moment Play is
 * called. Create loads a prefab from Resources once per path, caches it in a static dictionary,
 * and returns an active copy that is already playing. Start shows the first frame, runs the
 * OnStart hook and, with PlayOnAwake, calls Play again. While playing, Update picks a frame from
 * elapsed time; a non-looping effect stops on its last frame and can destroy itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteEffect : MonoBehaviour
{
    #region static
    /// <summary>
    /// Shared by all instances; maps a Resources path to its loaded prefab, or to null when loading
    /// failed.
    /// </summary>
    private static Dictionary<string, SpriteEffect> m_effectPool = new Dictionary<string, SpriteEffect>();

    public static SpriteEffect Create(string path)
    {
        SpriteEffect effect;
        if (!m_effectPool.TryGetValue(path, out effect))
        {
            effect = Resources.Load<SpriteEffect>(path);
            if (effect != null)
            {
                effect.gameObject.SetActive(false);
            }

            // A failed load is stored as null too, so later calls for that path only log the error
            // again.
            m_effectPool.Add(path, effect);
        }

        if (effect == null)
        {
            Debug.LogErrorFormat("[SpriteEffect] PlayEffect() - load failed: path={0}", path);
            return null;
        }

        SpriteEffect inst = Object.Instantiate<SpriteEffect>(effect);
        inst.gameObject.SetActive(true);

        // If PlayOnAwake is set, Start calls Play again before the first Update, resetting the
        // start time to that moment.
        inst.Play();

        return inst;
    }
    #endregion

    #region API
    // 翻转速度
    public float Speed = 10;

    // Sprite组件
    public SpriteRenderer Actor;

    // 组成动画的sprite集合
    public Sprite[] Frames;

    // 创建后延时启动
    public float Delay;

    // 是否在创建后自动播放动画
    public bool PlayOnAwake = true;

    // 动画播放完成后是否自动销毁
    public bool DestroyOnEnd = true;

    // 是否循环播放
    public bool Loop;
    #endregion

    #region Implementation
    protected virtual void OnStart()
    {

    }

    // Use this for initialization
    void Start()
    {
        if (Frames != null && Frames.Length > 0)
        {
            Actor.sprite = Frames[0];
        }

        OnStart();

        if (PlayOnAwake)
        {
            Play();
        }
    }
    #endregion

    #region Play & Animate
    private bool m_play;
    private float m_playStartTime;

    // Update is called once per frame
    void Update()
    {
        if (m_play)
        {
            Animate();
        }
    }

    public void Play()
    {
        m_play = true;

        m_playStartTime = Time.time;
    }

    private void Animate()
    {
        if (Speed == 0)
        {
            return;
        }

        if (Frames == null || Frames.Length <= 0)
        {
            return;
        }

        if (Delay < 0)
        {
            Delay = 0;
        }
        float deltaTime = Time.time - m_playStartTime - Delay;
        if (deltaTime < 0)
        {
            return;
        }

        // Speed is frames per second: with Speed 10, count is 3 at 0.37s, and a looping 5-frame
        // effect at 0.73s shows frame 7 % 5 = 2.
        int count = Mathf.FloorToInt(deltaTime * Speed);

        // A non-looping effect ends once the last frame has been shown for its time. With Speed
        // 10 and 5 frames, it ends at 0.5s.
        if (!Loop && count >= Frames.Length)
        {
            Actor.sprite = Frames[Frames.Length - 1];

            OnAnimEnd();
            return;
        }

        int index = count % Frames.Length;

        Actor.sprite = Frames[index];
    }

    private void OnAnimEnd()
    {
        m_play = false;

        if (DestroyOnEnd)
        {
            Destroy(gameObject);
        }
    }
    #endregion
}
