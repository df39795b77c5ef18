/*
 * Pairs a coin and a floor on one score cell and forwards Idle, Collect and Exit to them. Collect
 * drives both, while Exit drives only the floor.
 */
using UnityEngine;

using RendalioRes;

namespace Dalronor.Game
{
    public class ScoreObject : MonoBehaviour
    {
        public ScoreCoin Coin;
        public ScoreFloor Floor;


        public void Init()
        {
            // Init must run first, because it replaces both prefab references with child instances
            // that the other methods use.
            Coin = GameObject.Instantiate(Coin);
            Coin.transform.SetParent(this.transform);
            Coin.transform.localPosition = Vector3.zero;

            Floor = GameObject.Instantiate(Floor);
            Floor.transform.SetParent(this.transform);
            Floor.transform.localPosition = Vector3.zero;
        }

        public void Enter()
        {
        }

        public void Idle()
        {
            Coin.Idle();
        }

        public void Collect()
        {
            Coin.Collect();
            Floor.Collect();
        }

        public void Exit()
        {
            Floor.Exit();
        }
    }
}
