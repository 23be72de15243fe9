using UnityEngine;

namespace BrickShooter
{
	/// <summary>
	/// The panel under the board, shown while the shooter waits for a shot.
	/// </summary>
	public class BottomPanel : MonoBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
