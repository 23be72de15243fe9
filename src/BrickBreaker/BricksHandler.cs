/*
 * Builds an 11 by 15 brick wall spanning the width between the LeftEdge and RightEdge scene
 * objects from TopEdge down, and publishes the brick size and world width through the static
 * instnace for the ball and paddle.
 */
using UnityEngine;

namespace BrickBreaker
{
    public class BricksHandler : MonoBehaviour
    {
        public const int XCount = 11;
        public const int YCount = 15;
        public static BricksHandler instnace;
        public GameObject BrickPrefab;

        public Vector2 BrickSize;
        public float WorldWidth;
        void Awake()
        {
            instnace = this;
            Create();
        }

        public void Create()
        {
            CreateBricks();
        }

        void CreateBricks()
        {
            GameObject LeftEdge = GameObject.Find("LeftEdge");
            GameObject RightEdge = GameObject.Find("RightEdge");
            GameObject TopEdge = GameObject.Find("TopEdge");
            WorldWidth = RightEdge.transform.position.x - LeftEdge.transform.position.x;
            float WorldTop = TopEdge.transform.position.y;
            BrickSize.x = WorldWidth / XCount;
            // Bricks are twice as wide as tall: a width of 11 gives bricks of 1 by 0.5.
            BrickSize.y = BrickSize.x / 2f;
            Vector3 sScale = BrickPrefab.transform.localScale;
            sScale.x *= BrickSize.x / BrickPrefab.GetComponent<SpriteRenderer>().bounds.size.x;
            sScale.y *= BrickSize.y / BrickPrefab.GetComponent<SpriteRenderer>().bounds.size.y;
            BrickPrefab.transform.localScale = sScale;
            for (int i = 0; i < XCount; i++)
            {
                for (int j = 0; j < YCount; j++)
                {
                    var Brick = Instantiate(BrickPrefab);
                    // Centres are laid out from -WorldWidth/2: with width 11, column 0 sits at x =
                    // -5 and row 0 a quarter unit below the top.
                    Brick.transform.position = new Vector3(i * BrickSize.x - WorldWidth / 2f + BrickSize.x / 2f, WorldTop - j * BrickSize.y - BrickSize.y / 2f, 0);
                    Brick.SetActive(true);
                }
            }
        }
    }
}
