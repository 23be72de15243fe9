using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// Fills the editor grid with a random layout: 6 to 12 rows of balls from row 1 down, in 3 to
    /// 6 colours, with a few holes.
    /// </summary>
    public class RandomLevelGenerater : MonoBehaviour
    {
        public static RandomLevelGenerater instance;

        void Awake()
        {
            instance = this;
        }

        public void Random()
        {
            int rows = UnityEngine.Random.Range(6, 13);
            int colors = UnityEngine.Random.Range(3, 7);

            foreach (LevelBuilderGridCell cell in LevelBuilderGrid.instance.AllCells)
            {
                if (cell == null)
                    continue;

                bool ball = cell.IndexY <= rows && UnityEngine.Random.Range(0, 10) > 0;
                cell.SetMainType(ball ? UnityEngine.Random.Range(1, colors + 1) : 0);
            }
        }
    }
}
