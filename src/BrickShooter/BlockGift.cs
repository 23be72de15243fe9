/*
 * Gives a block one of three random rewards that fire when it explodes: an extra falling
 * projectile, an extra move or double damage. The handler is attached to the base OnExplode event
 * while enabled. Pop-ups are skipped in bot mode, but the game effect still applies.
 */
using UnityEngine;

namespace BrickShooter
{
	public class BlockGift : Block
	{
		public GiftType giftType;

		public enum GiftType
		{
			DoubleDamage,
			Projectile2,
			ExtraMove
		}

		private void Start()
		{
			// Integer Random.Range excludes its upper bound, so 0 to 2 covers all three gift
			// types.
			giftType = (GiftType)Random.Range(0, 3);
		}

		protected override void OnEnable()
		{
			base.OnExplode += OnExplode;
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnExplode -= OnExplode;
			base.OnDisable();
		}

		private void OnExplode()
		{
			switch(giftType)
			{
				case GiftType.ExtraMove:
					ShowExtraMove();
					break;
				case GiftType.Projectile2:
					DropProjectile2();
					break;
				case GiftType.DoubleDamage:
					ShowDoubleDamage();
					break;
			}
		}

		private void DropProjectile2()
		{
			// The new projectile is registered with the shooter and the game handler and then
			// dropped from this block's position.
			Projectile projectile = Instantiate(Shooter.instance.ProjectilePrefab2).GetComponent<Projectile>();
			projectile.gameObject.SetActive(true);
			projectile.transform.position = new Vector3(transform.position.x, transform.position.y, -1);
			Shooter.instance.OnNewProjectile(projectile);
			GameHandler.instance.OnProjectileInAir(projectile);
			projectile.inAir = true;
			projectile.FallDown();
			projectile.SetColorPath();
		}

		private void ShowExtraMove()
		{
			if (!Bot.IsActive())
			{
				GameObject gift = Instantiate(BrickShooterAssets.instance.ExtraMove);
				gift.transform.position = transform.position;
				gift.SetActive(true);
			}
			GameHandler.instance.OnAddMoveGift();
		}

		private void ShowDoubleDamage()
		{
			if (!Bot.IsActive())
			{
				GameObject gift = Instantiate(BrickShooterAssets.instance.DoubleDamage);
				gift.transform.position = transform.position;
				gift.SetActive(true);
			}
			GameHandler.instance.OnDoubleDamageGift();
		}
	}
}
