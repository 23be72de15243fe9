/*
 * Stops projectiles with a StartDamage of 1 that hit this block and drops them. Release runs right
 * after each stop, when all balls return and when the block explodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BrickShooter
{
	public class BlockStopper : Block 
	{
		public List<Projectile> stoppedProjectiles = new List<Projectile>();

		protected override void OnEnable()
		{
			GameHandler.instance.OnAllBallsReturnedEvent += ReleaseProjectiles;
			OnExplode += ReleaseProjectiles;
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			GameHandler.instance.OnAllBallsReturnedEvent -= ReleaseProjectiles;
			OnExplode -= ReleaseProjectiles;
			base.OnDisable();
		}

		public override void OnHit(int damage, Projectile projectile)
		{
			// This is checked before base.OnHit applies damage, so the hit that kills the block
			// still stops the projectile.
			if(lives > 0 && projectile != null && projectile.StartDamage == 1)
			{
				StopProjectile(projectile);
			}
			base.OnHit(damage, projectile);
		}

		private void StopProjectile(Projectile projectile)
		{
			stoppedProjectiles.Add(projectile);
			projectile.StopProjectile();
			ReleaseProjectiles();
		}

		private void ReleaseProjectiles()
		{
			for(int i = 0; i < stoppedProjectiles.Count; i++)
			{
				stoppedProjectiles[i].FallDown();
			}
			stoppedProjectiles.Clear();
		}
	}
}
