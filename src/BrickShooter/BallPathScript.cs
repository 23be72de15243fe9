using UnityEngine;

namespace BrickShooter
{
	/// <summary>
	/// One dot of the aimed path.
	/// </summary>
	public class BallPathScript : MonoBehaviour
	{
		public int index;

		public void SetIndex(int index)
		{
			this.index = index;
		}
	}
}
