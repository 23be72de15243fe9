using UnityEngine;

namespace BrickShooter
{
	/// <summary>
	/// Aims from the pointer: pressing and dragging shows the ball's path, releasing shoots toward
	/// the pointer. Points below GetLowestShootY are refused.
	/// </summary>
	public class InputHandler : MonoBehaviour
	{
		public static InputHandler instance;
		public int PathDots = 20;

		void Awake()
		{
			instance = this;
		}

		void Update()
		{
			if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
				return;
			Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			position.z = 0;
			if (Input.GetMouseButtonUp(0))
			{
				Shooter.instance.ShowBallPath(null);
				OnMouseUp(position);
			}
			else
				Shooter.instance.ShowBallPath(CanShootAt(position) ? GetPath(position) : null);
		}

		/// <summary>
		/// Half a cell above the fire position.
		/// </summary>
		public float GetLowestShootY()
		{
			return Shooter.instance.FirePos.position.y + Board.instance.CellSize * 0.5f;
		}

		bool CanShootAt(Vector3 position)
		{
			return Shooter.instance.CanShoot && Board.instance.Finish && position.y >= GetLowestShootY();
		}

		public void OnMouseUp(Vector3 position)
		{
			if (!CanShootAt(position))
				return;
			Vector3 direction = position - Shooter.instance.FirePos.position;
			direction.z = 0;
			Shooter.instance.ShootProjectile(direction.normalized);
		}

		/// <summary>
		/// Dots half a cell apart along the shot up to its first hit, then along the bounce.
		/// </summary>
		ShootBallData GetPath(Vector3 position)
		{
			ShootBallData data = new ShootBallData();
			int mask = Shooter.instance.ProjectilePrefab.GetComponent<Projectile>().mask.value;
			float step = Board.instance.CellSize * 0.5f;
			Vector3 source = Shooter.instance.FirePos.position;
			source.z = 0;
			Vector3 direction = (position - source).normalized;
			Collider2D last = null;
			for (int bounce = 0; bounce < 2 && data.PathPoints.Count < PathDots; bounce++)
			{
				RaycastHit2D hit = new RaycastHit2D();
				foreach (RaycastHit2D h in Physics2D.RaycastAll(source, direction, 100, mask))
				{
					if (h.collider == last)
						continue;
					hit = h;
					break;
				}
				if (hit.collider == null)
					break;
				for (float d = step; d < hit.distance && data.PathPoints.Count < PathDots; d += step)
					data.PathPoints.Add(source + direction * d);
				source = hit.point;
				direction = Vector3.Reflect(direction, hit.normal);
				last = hit.collider;
			}
			return data;
		}
	}
}
