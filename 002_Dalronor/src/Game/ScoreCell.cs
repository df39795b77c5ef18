/*
 * Removes its whole game object when Destroy is called.
 */
using UnityEngine;

namespace Dalronor.Game
{
    public class ScoreCell : MonoBehaviour
    {
        public void Destroy()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
