// Stand-in for Easy Touch Controls (ETCInput, ETCTouchPad), an on-screen touch pad: a touch pad
// registers under its game object's name, and a swipe raises onMoveStart, then onMove with its axis.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class ETCInput
{
    internal static readonly Dictionary<string, ETCTouchPad> s_touchPads = new Dictionary<string, ETCTouchPad>();

    public static ETCTouchPad GetControlTouchPad(string name)
    {
        if (s_touchPads.TryGetValue(name, out var pad) && pad) return pad;
        Debug.LogErrorFormat("[ETCInput] no touch pad named {0}", name);
        return null;
    }
}

public class ETCTouchPad : MonoBehaviour
{
    public class OnMoveStartHandler : UnityEvent { }

    public class OnMoveHandler : UnityEvent<Vector2> { }

    public OnMoveStartHandler onMoveStart = new OnMoveStartHandler();
    public OnMoveHandler onMove = new OnMoveHandler();

    void Awake()
    {
        ETCInput.s_touchPads[gameObject.name] = this;
    }

    void OnDestroy()
    {
        ETCInput.s_touchPads.Remove(gameObject.name);
    }

    /// <summary>
    /// A finger drawn across the pad along the axis.
    /// </summary>
    public void Swipe(Vector2 axis)
    {
        onMoveStart.Invoke();
        onMove.Invoke(axis);
    }
}
