using UnityEngine;

namespace BrickShooter
{
	/// <summary>
	/// Effect prefabs and the block sprites, indexed by BlockType.
	/// </summary>
	public class BrickShooterAssets : MonoBehaviour
	{
		public static BrickShooterAssets instance;
		public GameObject SmallExplosion, StarExplosion, BombExplosion, LineExplosion, ExtraMove, DoubleDamage;
		public Sprite[] BlockSprites;

		void Awake()
		{
			instance = this;
		}

		public Sprite GetSprite(Block.BlockType type)
		{
			return BlockSprites[(int)type];
		}
	}
}
