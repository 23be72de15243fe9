/*
 * Slides the paddle toward the pointer's x while the left button is held, at a fixed speed and
 * inside the wall's width, and resizes it in multiples of the brick width.
 */
using UnityEngine;

namespace BrickBreaker
{
    public class Paddle : MonoBehaviour
    {
        float Size;
        public float Speed;
        // Use this for initialization
        void Start()
        {
            ChangeSize(1);
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 10;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            mousePosition.z = 0;
            if (Input.GetMouseButton(0))
            {
                MoveTo(checkBounds(ref mousePosition.x));
            }
        }

        void MoveTo(float x)
        {
            // Within 0.05 of the target it stops, so it doesn't jitter around the pointer.
            if(Mathf.Abs(transform.position.x-x)<0.05f)
            {
                return;
            }
            float deltaSpeed = Speed * Time.deltaTime;
            Vector3 v = transform.position;
            v.x += x > v.x ? deltaSpeed : -deltaSpeed;
            v.x = checkBounds(ref v.x);
            transform.position = v;
        }

        float checkBounds(ref float x)
        {
            // Clamps the centre so both ends stay within ±WorldWidth/2: width 11 and Size 3 allow
            // x from -4 to 4.
            if (x < -BricksHandler.instnace.WorldWidth * 0.5f + Size * 0.5f)
            {
                x = -BricksHandler.instnace.WorldWidth * 0.5f + Size * 0.5f;
            }
            if (x > BricksHandler.instnace.WorldWidth * 0.5f - Size * 0.5f)
            {
                x = BricksHandler.instnace.WorldWidth * 0.5f - Size * 0.5f;
            }
            return x;
        }

        public int a;
        private void LateUpdate()
        {
            // Any value of a from 0 up is applied once as a size code at the end of the frame,
            // then a is reset to -1.
            if (a > -1)
            {
                ChangeSize(a);
                a = -1;
            }
        }
        void ChangeSize(int size)
        {
            Size = BricksHandler.instnace.BrickSize.x;
            // Codes 0, 1 and 2 make the paddle 2, 3 and 4 bricks wide; other codes leave it one
            // brick wide.
            switch (size)
            {
                case 0:
                    Size *= 2;
                    break;
                case 1:
                    Size *= 3;
                    break;
                case 2:
                    Size *= 4;
                    break;
                default:
                    break;
            }
            Vector3 sScale = transform.localScale;
            sScale.x *= Size / GetComponent<SpriteRenderer>().bounds.size.x;
            transform.localScale = sScale;
            // The 0.06 offset exceeds MoveTo's 0.05 dead zone, so one step runs and re-clamps the
            // position to the new width.
            MoveTo(transform.position.x-0.06f);
        }
    }
}
