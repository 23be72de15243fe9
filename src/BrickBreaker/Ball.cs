/*
 * Moves a ball at constant speed and bounces it off whatever lies just ahead in the masked layers,
 * sizing it from the brick grid of BricksHandler.
 */
using UnityEngine;

namespace BrickBreaker
{
    public class Ball : MonoBehaviour
    {
        private Rigidbody2D Body;
        public float Speed;
        public LayerMask mask;
        void OnEnable()
        {
            Body = GetComponent<Rigidbody2D>();
            Vector3 scale = transform.localScale;
            // Scales so the sprite's width equals BrickSize.y, half a brick's width; y copies x to
            // keep it round.
            scale.x *= BricksHandler.instnace.BrickSize.y / GetComponent<SpriteRenderer>().bounds.size.x;
            scale.y = scale.x;
            transform.localScale = scale;
            Body.velocity = transform.up * Speed;
        }

        void FixedUpdate()
        {
            // Looks ahead one BrickSize.y along the travel direction; velocity comes from
            // transform.up, a unit vector, so speed stays Speed whatever the length of Direction.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.up, BricksHandler.instnace.BrickSize.y, mask);
            if (hit.collider != null)
            {
                Vector3 Direction = Vector3.Reflect(transform.up, hit.normal);
                transform.up = Direction;
                if (hit.collider.tag == "Paddle")
                {
                    // Off the paddle the ball aims by hit offset: paddle at (0,-4) and ball at
                    // (0.5,-3.8) give aim (1.5,-2.8) and direction (1,1), steeper near the centre
                    // and flatter near the ends.
                    Vector3 aimPoint = transform.position;
                    aimPoint.x = Mathf.Abs(hit.transform.position.x - transform.position.x) * 2;
                    aimPoint.x = transform.position.x > hit.transform.position.x ? aimPoint.x : -aimPoint.x;
                    aimPoint.x += transform.position.x;
                    aimPoint += hit.transform.position.y < transform.position.y ? Vector3.up : -Vector3.up;
                    Direction = aimPoint - transform.position;

                }
                else if (hit.collider.tag == "Brick")
                {
                    hit.collider.GetComponent<Brick>().OnBallHit(this);
                }
                transform.up = Direction;
                Body.velocity = transform.up * Speed;
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
        }
    }
}
