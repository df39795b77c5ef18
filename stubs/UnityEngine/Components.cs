// Stand-in for Unity's built-in components and attributes (Camera, Canvas, SpriteRenderer,
// AudioSource, Animator, Animation, RequireComponent, SerializeField, ...). Nothing is drawn or
// heard: sprites and clips are blank placeholders with a name, sound and animation are kept or logged.
using System;
using System.Linq;

namespace UnityEngine
{
    #region Assets
    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
    }
    #endregion

    #region Components
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("[AudioSource] PlayOneShot " + (clip ? clip.name : "null"));
        }
    }

    public class Animator : Behaviour
    {
        public string currentState { get; private set; }

        public void Play(string stateName) { currentState = stateName; }
    }

    public class Animation : Behaviour
    {
        public string currentState { get; private set; }

        public bool Play(string animation)
        {
            // Always answers true and only records the name; Unity's Animation.Play returns false
            // when no clip of that name can be played.
            currentState = animation;
            return true;
        }
    }
    #endregion

    #region Attributes
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type requiredComponent) { m_type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
    #endregion
}
