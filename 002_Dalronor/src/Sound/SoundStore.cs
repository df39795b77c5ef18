/*
 * An asset that holds a list of audio clips assigned in the editor.
 */
using UnityEngine;

namespace Dalronor.Sound
{
    public class SoundStore : ScriptableObject
    {
        public AudioClip[] Clips;
    }
}
