/*
 * Moves one ball along straight segments found by raycasts. Each segment ends at the first
 * collider hit, the reflected direction starts the next cast from that point, and a collider on
 * layer 11 ends the flight. movementIndex acts as a generation number: Recalc, StopProjectile and
 * FallDownC raise it, and any movement coroutine holding an older value exits, so only the newest
 * path drives the ball. A board change re-casts the current segment mid-flight. GameHandler is
 * told when the ball starts flying, waits to fall, falls, and reaches the bottom.
 */
namespace BrickShooter
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class Projectile : MonoBehaviour
    {
        public float StartSpeed;

        public int StartDamage;

        public Sprite[] balls;

        private SpriteRenderer sprite;

        private TrailRenderer trail;

        public Material TrailMaterial;

        private int damage;

        private float speed;

        /// <summary>
        /// Direction of the segment being flown, which OnBlocksChange reuses to re-cast from the
        /// ball's current position.
        /// </summary>
        private Vector3 lastDirection;

        private Vector3 nextDirection;

        /// <summary>
        /// Raised on every new path. MoveC runs only while its captured value still matches this
        /// field.
        /// </summary>
        private int movementIndex;

        public LayerMask mask;

        /// <summary>
        /// Flat list of segment pairs (start, end). Recalc adds at most one pair, and MoveC
        /// consumes two entries at a time.
        /// </summary>
        public List<Vector3> Points = new List<Vector3>();

        /// <summary>
        /// Collider at the start of the current segment is skipped by the next cast, so the ball
        /// does not immediately hit the surface it is leaving.
        /// </summary>
        private Collider2D ignoreCollider;

        /// <summary>
        /// The collider ignored before the current segment began, kept so a mid-flight re-cast can
        /// ignore the surface the ball left and still hit the one it was heading for.
        /// </summary>
        private Collider2D lastIgnoreCollider;

        private Block NextBlockToHit;

        public bool inAir;

        public const float Z = -1f;

        private bool stop;

        private bool falldown;

        /// <summary>
        /// Counts near-horizontal bounces since the shot or the last correction.
        /// </summary>
        private int changeDirectionCount;

        private void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();
            this.trail = GetComponent<TrailRenderer>();
        }

        private void OnEnable()
        {
            // Paired with OnDisable so a disabled ball stops reacting to board changes.
            Board.instance.OnBoardChange += OnBlocksChange;
        }

        private void OnDisable()
        {
            Board.instance.OnBoardChange -= OnBlocksChange;
        }

        private void OnBlocksChange()
        {
            // Stopped, landed and falling balls keep their current motion; only a ball still
            // bouncing re-casts.
            if (this.stop || !this.inAir)
            {
                return;
            }

            if (this.falldown)
            {
                return;
            }

            // Ignores the surface the ball left instead of the one it was heading to, so the new
            // cast along lastDirection can still reach that target if it remains.
            this.ignoreCollider = this.lastIgnoreCollider;

            this.Recalc(this.transform.position, this.lastDirection);
        }

        public void SetColorPath()
        {
            // The trail colour is the sprite's centre pixel, and GetPixel needs a readable
            // texture. Each call replaces the material with a new one and destroys the old.
            var x = (int)this.sprite.sprite.rect.center.x;
            var y = (int)this.sprite.sprite.rect.center.y;
            var color = this.sprite.sprite.texture.GetPixel(x, y);
            Destroy(this.trail.material);
            this.trail.material = new Material(this.TrailMaterial);
            this.trail.material.color = color;

            this.trail.sortingOrder = 2;
        }

        public void Shoot(Vector3 direction, int index)
        {
            this.changeDirectionCount = 0;
            GameHandler.instance.OnProjectileInAir(this);
            this.damage = StartDamage;
            this.speed = this.StartSpeed;
            this.stop = false;
            this.falldown = false;
            this.inAir = true;
            this.ignoreCollider = null;
            this.Recalc(this.transform.position, direction);
        }

        public void SetSprite(int index)
        {
            this.sprite.sprite = balls[index % balls.Length];
            SetColorPath();
        }

        public void Recalc(Vector3 source, Vector3 direction)
        {
            // Raising the index first makes any running MoveC exit, before the new coroutine
            // starts below.
            this.movementIndex++;
            this.Points.Clear();
            NextBlockToHit = null;

            RaycastHit2D[] hits = Physics2D.RaycastAll(source, direction, 100, this.mask.value);
            foreach (RaycastHit2D hit in hits)
            {
                // Skips the collider the ball is leaving. The first other hit in the returned
                // array decides the segment.
                if (hit.collider == this.ignoreCollider)
                {
                    continue;
                }

                this.lastIgnoreCollider = this.ignoreCollider;
                this.ignoreCollider = hit.collider;

                if (hit.collider != null)
                {
                    this.lastDirection = direction;
                    this.nextDirection = Vector3.Reflect(direction, hit.normal);

                    // A reflection within 0.017 of horizontal is counted. On the sixth such
                    // bounce, y is forced to -0.02 so the ball cannot slide sideways forever, and
                    // the count restarts.
                    if (Mathf.Abs(nextDirection.y) < 0.017f)
                    {
                        this.changeDirectionCount++;

                        if (this.changeDirectionCount > 5)
                        {
                            this.nextDirection.y = -0.02f;

                            this.changeDirectionCount = 0;
                        }
                    }

                    this.Points.Add(source);
                    this.Points.Add(hit.point);

                    // A collider on layer 15 with a Block becomes the block to damage on arrival.
                    // Layer 11 marks the segment as the last one.
                    if (hit.collider.gameObject.layer == 15)
                    {
                        NextBlockToHit = hit.collider.gameObject.GetComponent<Block>();
                    }
                    else if (hit.collider.gameObject.layer == 11)
                    {
                        this.stop = true;
                    }
                }
                break;
            }

            // If no usable collider was hit, Points stays empty, the coroutine ends at once and
            // the ball stays where it is.
            StartCoroutine(MoveC(this.movementIndex));
        }

        private IEnumerator MoveC(int index)
        {
            while (this.Points.Count > 1 && this.movementIndex == index)
            {
                var source = this.Points[0];
                source.z = Z;
                var target = this.Points[1];
                target.z = Z;

                this.Points.RemoveRange(0, 2);

                // Segment time grows with length. For example, 5 units at speed 10 take 0.5 s.
                var duration = Vector3.Distance(source, target) / this.speed;

                var normalize = 0f;

                // Under the bot, the ball jumps to the segment end and waits one physics step
                // instead of animating.
                if (Bot.IsActive())
                {
                    normalize = 1f;
                    this.transform.position = target;
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    var startTime = Time.time;

                    while (normalize < 1f && this.movementIndex == index)
                    {
                        normalize = (Time.time - startTime) / duration;

                        normalize = normalize > 1 ? 1 : normalize;

                        // A zero-length segment would make duration 0 and the fraction undefined,
                        // so the ball drops to the bottom instead.
                        if (Vector3.Distance(source, target) < Mathf.Epsilon)
                        {
                            Debug.Log("MoveC " + Vector3.Distance(source, target) + " " + duration);
                            FallDown();
                            yield break;
                        }

                        this.transform.position = Vector3.Lerp(source, target, normalize);

                        // No yield once the end is reached, so arrival is handled in the same
                        // frame.
                        if (normalize != 1)
                        {
                            yield return null;
                        }
                    }
                }

                if (normalize >= 1f && this.movementIndex == index)
                {
                    Audio.instance.playSound("BrickShooter-BallHit");

                    // Captured before Recalc, because Recalc clears NextBlockToHit and may set it
                    // to the next block.
                    var blockToHit = NextBlockToHit;

                    if (this.stop)
                    {
                        if (this.inAir)
                        {
                            // Clearing inAir here and checking it in FallDownC means
                            // OnProjectileHitBottom is reported at most once per shot.
                            this.inAir = false;

                            GameHandler.instance.OnProjectileHitBottom(this);
                        }
                    }
                    else
                    {
                        // This raises movementIndex, so the current loop ends after this pass and
                        // the new coroutine continues the flight.
                        Recalc(target, this.nextDirection);
                    }

                    if (blockToHit != null)
                    {
                        // The block is hit only after the next path has been cast. A board change
                        // this causes then re-casts that new path through OnBlocksChange.
                        blockToHit.OnHit(this.damage, this);
                    }
                }
            }
        }

        public void StopProjectile()
        {
            // Halts the movement coroutine without starting another, leaving the ball where it is.
            this.movementIndex++;
            GameHandler.instance.OnProjectileWaitToFall(this);
        }

        public void FallDown()
        {
            // Set before the coroutine starts so that board changes no longer re-cast this ball.
            this.falldown = true;
            StartCoroutine(FallDownC());
            GameHandler.instance.OnProjectileFall(this);
        }

        private IEnumerator FallDownC()
        {
            this.movementIndex++;
            var source = this.transform.position;
            var target = Board.instance.BottomSpot.position;
            target.z = Z;
            // Keeps the ball's x, so it drops straight down to the height of BottomSpot.
            target.x = source.x;

            this.Points.Clear();

            this.speed = this.StartSpeed;

            var duration = Vector3.Distance(source, target) / this.speed;

            var startTime = Time.time;

            var normalize = 0f;

            if (Bot.IsActive())
            {
                this.transform.position = target;

                yield return new WaitForFixedUpdate();
            }
            else
            {
                while (normalize < 1)
                {
                    normalize = (Time.time - startTime) / duration;
                    // Squaring the time fraction gives an accelerating fall. Halfway through the
                    // duration, the ball has covered 25% of the distance.
                    normalize *= normalize;

                    normalize = normalize > 1 ? 1 : normalize;

                    if (Vector3.Distance(source, target) < Mathf.Epsilon)
                    {
                        Debug.Log("FallDownC " + Vector3.Distance(source, target) + " " + duration);
                        break;
                    }

                    this.transform.position = Vector3.Lerp(source, target, normalize);

                    if (normalize != 1f)
                    {
                        yield return null;
                    }
                }
            }

            if (this.inAir)
            {
                this.inAir = false;

                GameHandler.instance.OnProjectileHitBottom(this);
            }
        }
    }
}
