/*
 * Plays named frame animations on the SpriteRenderer it requires. AnimPlay looks up a clip by name
 * in a dictionary built lazily from Animations, then records its index, start time and delay;
 * Update draws that clip's frame from elapsed time times Speed, and AnimStop freezes the current
 * frame. With PlayOnAwake, Awake only sets m_play, so clip 0 plays timed from game time zero
 * rather than from the object's creation.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteUnit : MonoBehaviour
{
    #region Types
    [System.Serializable]
    public struct AnimInfo
    {
        // 动画的名字，用于动画播放函数进行索引使用
        public string Name;

        // 组成动画的sprite集合
        public Sprite[] Frames;

        // 是否循环播放
        public bool Loop;
    }
    #endregion

    #region API
    // 动画集合
    public List<AnimInfo> Animations = new List<AnimInfo>();

    // 翻转速度
    public float Speed = 8;

    // 是否默认播放动画
    public bool PlayOnAwake = true;

    public void AnimPlay(string name, float delay = 0)
    {
        if (m_animNameDict == null)
        {
            // Built once on first use, so clips added to Animations afterwards cannot be found by
            // name.
            PreloadAnim();
        }

        // On a miss, the current clip and m_play are kept.
        int index;
        if (!m_animNameDict.TryGetValue(name, out index))
        {
            Debug.LogWarningFormat("[SpriteUnit] PlayAnim() - clip not found: {0}", name);
            return;
        }

        m_playIndex = index;
        m_play = true;
        m_playStartTime = Time.time;
        m_playDelay = delay;
        if (m_playDelay < 0)
        {
            m_playDelay = 0;
        }
    }

    public void AnimStop()
    {
        m_play = false;
    }
    #endregion

    #region Play & Animate
    private SpriteRenderer m_actor;
    private bool m_play;
    private float m_playStartTime;
    private float m_playDelay;
    private Dictionary<string, int> m_animNameDict;
    private int m_playIndex;

    void Awake()
    {
        m_actor = gameObject.GetComponent<SpriteRenderer>();

        if (PlayOnAwake)
        {
            m_play = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_play)
        {
            Animate(m_playIndex);
        }
    }

    private void PreloadAnim()
    {
        m_animNameDict = new Dictionary<string, int>();

        for (int i = 0; i < Animations.Count; ++i)
        {
            AnimInfo anim = Animations[i];
            // With duplicate names, the later index overwrites the earlier one.
            m_animNameDict[anim.Name] = i;
        }
    }

    private void Animate(int animIndex)
    {
        if (Speed == 0)
        {
            return;
        }

        if (Animations.Count <= animIndex)
        {
            return;
        }

        AnimInfo anim = Animations[animIndex];
        if (anim.Frames == null || anim.Frames.Length <= 0)
        {
            return;
        }

        float deltaTime = Time.time - m_playStartTime - m_playDelay;
        if (deltaTime < 0)
        {
            return;
        }
        // With the default Speed 8, 0.5s after the delay gives count 4, the fifth frame.
        int count = Mathf.FloorToInt(deltaTime * Speed);

        // A finished non-looping clip keeps m_play true, so its last frame is set again on every
        // Update until AnimStop or another AnimPlay.
        if (!anim.Loop && count >= anim.Frames.Length)
        {
            m_actor.sprite = anim.Frames[anim.Frames.Length - 1];

            return;
        }

        int index = count % anim.Frames.Length;
        m_actor.sprite = anim.Frames[index];
    }
    #endregion
}
