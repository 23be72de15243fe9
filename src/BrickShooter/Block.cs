/*
 * Models a shooter block with a lives count shown on a pooled number label. Hits lower lives by
 * GameHandler's adjusted damage; when lives reach zero the block plays its explosion, reports
 * itself to GameHandler once, deactivates and tells the Board it changed. Blocks flagged IsMoving
 * slide sideways between the neighbours Board.GetSidesBlocks returns, bouncing off them and
 * turning back approaching moving blocks, while rotating blocks spin by RotateSpeed. SetUp must
 * run before the first FixedUpdate, which reads the label.
 */
using System;
using UnityEngine;

namespace BrickShooter
{
    public class Block : MonoBehaviour
    {
        public enum BlockType
        {
            Non,
            Block,
            Block2,
            Block2Spin,
            Triangle1,
            Triangle2,
            Triangle3,
            Triangle4,
            BlockProjectile,
            BlockCollect,
            Area9,
            Horizontal,
            Vertical,
            MoveBlock,
            BlockStop,
            BlockGift
        }

        #region Variables

        public bool IsMoving;
        public bool IsRotating;
        public Vector3 MoveSpeed;
        public Vector3 RotateSpeed;
        public BlockCollider blockCollider;
        public BlockType type;
        public int lives;
        public Transform FarLeft, FarRight;
        TextNumber text;
        public float TextHighet = 0.8f;
        public event Action OnExplode;
        float lastTextTime;
        bool destroyOnce;
        public bool left;

        #endregion Variables

        /// <summary>
        /// IsMoving must keep its value between enable and disable so the unsubscription matches
        /// the subscription; Board.instance must exist when the block is enabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (IsMoving)
            {
                Board.instance.OnBoardChange += OnChange;
            }
        }

        protected virtual void OnDisable()
        {
            if (IsMoving)
            {
                Board.instance.OnBoardChange -= OnChange;
            }
        }

        public void SetUp(int x, int y)
        {
            text = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText).GetComponent<TextNumber>();
            text.gameObject.SetActive(true);
            text.SetText(lives.ToString());
            text.transform.SetParent(transform);
            text.transform.localPosition = new Vector3(0, TextHighet, 0);
            // Rescales the label by the template's world scale over its own, so parenting under a
            // scaled block keeps its size: a lossy x of 2 against the template's 1 halves the
            // local scale.
            text.transform.localScale *= ReferanceHandler.instance.ScoreText.transform.lossyScale.x / text.transform.lossyScale.x;
            blockCollider.SetUp(x, y, type);
            if (IsMoving)
            {
                // Range with int bounds excludes the maximum, so this is 0 or 1 and each direction
                // has even odds.
                int randLeft = UnityEngine.Random.Range(0, 2);
                if (randLeft == 1)
                {
                    left = false;
                }
                else
                {
                    left = true;
                }
            }
        }

        public virtual void OnHit(int damage, Projectile projectile)
        {
            damage = GameHandler.instance.GetAdjustedDamage(damage);
            // Clamps damage to the remaining lives: 3 lives and a 5-damage hit count as 3 and
            // leave 0.
            damage = damage > lives ? lives : damage;
            lives -= damage;

            if (lives <= 0)
            {
                text.gameObject.SetActive(false);
                ShowExplosion();
                DestroyBlock();
            }
            else
            {
                ShowHitNumber(damage);
            }
        }

        protected void ShowHitNumber(int damage)
        {
            // Under the bot nothing here runs, including the score and label updates.
            if (Bot.IsActive())
            {
                return;
            }
            GameHandler.instance.AddScore(damage);
            text.SetText(lives.ToString());
            // Floating hit numbers are throttled to one per 0.1 s, while the lives label is
            // updated on every hit.
            if (Time.time - lastTextTime > 0.1f)
            {
                lastTextTime = Time.time;
                var hitText = ReferanceHandler.Get(ReferanceHandler.instance.ScoreText).GetComponent<TextNumber>();
                // Detached so the floating number does not move or spin with the block.
                hitText.transform.SetParent(null);
                hitText.gameObject.SetActive(true);

                hitText.transform.position = transform.position + new Vector3(0, Board.instance.CellSize * 0.6f, 0);
                hitText.ShowHit(damage.ToString());
            }
        }

        protected void DestroyBlock()
        {
            // destroyOnce makes repeated calls report to GameHandler and notify the board only
            // once.
            if (!destroyOnce)
            {
                destroyOnce = true;
                GameHandler.instance.OnBlockDestroy(this);
                gameObject.SetActive(false);
                Board.instance.OnChange();
            }
        }

        protected virtual void ShowExplosion()
        {
            // OnExplode fires even while the bot plays; only the effect and sound are skipped.
            if (OnExplode != null)
            {
                OnExplode();
            }
            if (Bot.IsActive())
            {
                return;
            }
            string sound = "Pop";
            GameObject effect = BrickShooterAssets.instance.SmallExplosion;
            switch (type)
            {
                case BlockType.BlockCollect:
                case BlockType.BlockGift:
                    effect = BrickShooterAssets.instance.StarExplosion;
                    sound = "StarAchived";
                    break;
                default:
                    break;
            }
            Audio.instance.playSound(sound);
            GameObject go = ReferanceHandler.Get(effect);
            go.transform.position = transform.position;
            go.SetActive(true);
        }

        public void FixedUpdate()
        {
            if (IsRotating)
            {
                Rotating();
            }
            if (IsMoving)
            {
                Moving();
            }
            // Resets the label's rotation every step so the number stays upright on a rotating
            // block.
            text.transform.eulerAngles = Vector3.zero;
        }

        void Rotating()
        {
            transform.eulerAngles += RotateSpeed * Time.deltaTime;
        }

        void Moving()
        {

            transform.position += (left ? -1 : 1) * MoveSpeed * Time.fixedDeltaTime;
            Transform[] sidesBlocks = Board.instance.GetSidesBlocks(transform);
            FarLeft = sidesBlocks[0];
            FarRight = sidesBlocks[1];
            Block b;
            float d;
            b = FarLeft.GetComponent<Block>();
            // The margin is half a cell from a non-block neighbour such as a wall and a full cell
            // from a block, keeping centres a cell apart: with CellSize 1 and a wall at -3, the
            // left limit is -2.49.
            d = 0.5f;
            if (b != null)
            {
                d = 1;
            }

            if (transform.position.x < FarLeft.position.x + Board.instance.CellSize * d + 0.01f)
            {
                if (b != null)
                {
                    // A neighbour block moving toward this one is turned back, and this block
                    // reverses only if it is heading into the contact, then snaps to the limit.
                    if (!b.left)
                    {
                        b.ChangeDirection();
                    }
                }
                if (left)
                {
                    ChangeDirection();
                    var v = FarLeft.position;
                    v.x += Board.instance.CellSize * d + 0.01f;
                    v.y = transform.position.y;
                    transform.position = v;
                }
            }

            b = FarRight.GetComponent<Block>();
            d = 0.5f;
            if (b != null)
            {
                d = 1;
            }

            if (transform.position.x > FarRight.position.x - Board.instance.CellSize * d - 0.01f)
            {
                if (b != null)
                {
                    if (b.left)
                    {
                        b.ChangeDirection();
                    }
                }
                if (!left)
                {
                    ChangeDirection();
                    var v = FarRight.position;
                    v.x -= Board.instance.CellSize * d + 0.01f;
                    v.y = transform.position.y;
                    transform.position = v;
                }
            }
        }

        void ChangeDirection()
        {
            left = !left;
        }

        void OnChange()
        {
            // Cleared on any board change; Moving fetches both sides again every step.
            FarLeft = null;
            FarRight = null;
        }
    }
}
