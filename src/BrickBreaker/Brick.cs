/*
 * Deactivates the brick's object when a ball hits it, taking it out of play.
 */
using UnityEngine;

namespace BrickBreaker
{
    public class Brick : MonoBehaviour
    {
        void Start()
        {

        }
        public void OnBallHit(Ball ball)
        {
            gameObject.SetActive(false);
        }
    }
}
