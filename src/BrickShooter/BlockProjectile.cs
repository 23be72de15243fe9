/*
 * Spawns one extra falling projectile at this block when it explodes, registers it with the
 * shooter and the game handler, and gives it a random sprite.
 */
using UnityEngine;

namespace BrickShooter
{
	public class BlockProjectile : Block 
	{
		protected override void OnEnable()
		{
			this.OnExplode += CreateProjectile;
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			this.OnExplode -= CreateProjectile;
			base.OnDisable();
		}

		private void CreateProjectile()
		{
			Projectile projectile = Instantiate(Shooter.instance.ProjectilePrefab).GetComponent<Projectile>();
			projectile.gameObject.SetActive(true);
			projectile.transform.position = new Vector3(transform.position.x, transform.position.y, -1);
			Shooter.instance.OnNewProjectile(projectile);
			GameHandler.instance.OnProjectileInAir(projectile);
			projectile.inAir = true;
			projectile.FallDown();
			// Integer range, so indices 0 to 5.
			projectile.SetSprite(Random.Range(0, 6));
		}
	}
}
