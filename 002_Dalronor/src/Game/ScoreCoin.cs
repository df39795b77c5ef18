/*
 * Plays the coin's idle or collect clip through the SpriteUnit animation helper.
 */
using UnityEngine;

namespace Dalronor.Game
{
    public class ScoreCoin : SpriteUnit
    {
        public void Idle()
        {
            AnimPlay("idle");
        }

        public void Collect()
        {
            AnimPlay("collect");
        }
    }
}
