/*
 * Makes a block that, once its lives run out, deals a lethal hit to every other live block in a
 * rectangle around it, then shows an explosion and destroys itself. The rectangle size comes from
 * destroyWidth and destroyHighet in cells. Hits on other exploding blocks go through this same
 * OnHit, which chains the blasts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BrickShooter
{
	public class BlockExplode : Block
	{
		public int destroyWidth;
		public int destroyHighet;
		private bool destroyed;

		public override void OnHit(int damage, Projectile projectile)
		{
			damage = GameHandler.instance.GetAdjustedDamage(damage);
			damage = damage > lives ? lives : damage;
			lives -= damage;
			ShowHitNumber(damage);
			if (lives <= 0 && !destroyed)
			{
				// This is set before the area hits, so a later call on this block cannot start a
				// second explosion.
				destroyed = true;
				float halfWidth = destroyWidth * 0.5f * Board.instance.CellSize;
				float halfHighet = destroyHighet * 0.5f * Board.instance.CellSize;
				// The 0.4-cell margin puts the bounds between cell centres: with destroyWidth 3
				// and CellSize 1 the box spans ±1.9, which catches neighbours at ±1 but not those
				// at ±2.
				float margin = Board.instance.CellSize * 0.4f;
				Vector3 center = transform.position;
				float left = center.x - halfWidth - margin;
				float right = center.x + halfWidth + margin;
				float top = center.y + halfHighet + margin;
				float bottom = center.y - halfHighet - margin;
				List<Block> blocks = Board.instance.GetAreaBlocks(new Vector2(right, top), new Vector2(left, bottom));
				if (blocks.Count > 0)
				{
					for(int i = 0; i < blocks.Count; i++)
					{
						if(blocks[i].transform != transform)
							blocks[i].OnHit(100000, projectile);
					}
				}
				ShowExplosion();
				DestroyBlock();
			}
		}

		protected override void ShowExplosion()
		{
			if (Bot.IsActive())
				return;
			Audio.instance.playSound("BlockBlast-Bomb");
			GameObject explosionObject = null;
			float zRot = 0;
			
			switch (type)
			{
				case BlockType.Area9:
					explosionObject = BrickShooterAssets.instance.BombExplosion;
					break;
				case BlockType.Vertical:
					explosionObject = BrickShooterAssets.instance.LineExplosion;
					zRot = 90;
					break;
				case BlockType.Horizontal:
					explosionObject = BrickShooterAssets.instance.LineExplosion;
					zRot = 0;
					break;
			}

			
			GameObject explosion = ReferanceHandler.Get(explosionObject);
			explosion.transform.position = transform.position;
			explosion.transform.eulerAngles = new Vector3(0f, 0f, zRot);
			explosion.SetActive(true);
		}
	}
}
