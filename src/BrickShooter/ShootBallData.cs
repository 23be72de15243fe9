using UnityEngine;
using System.Collections.Generic;

namespace BrickShooter
{
	/// <summary>
	/// The aimed path of a shot: the points where the path dots are shown.
	/// </summary>
	public class ShootBallData
	{
		public List<Vector3> PathPoints = new List<Vector3>();
	}
}
