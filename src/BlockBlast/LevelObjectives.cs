using System.Collections.Generic;
using UnityEngine;

namespace BlockBlast
{
    /// <summary>
    /// One objective as played: its kind, the colour for CollectColor, and how many are left.
    /// </summary>
    public class AnalizedObjective
    {
        public GameHandler.LevelObjective ObjectiveType;
        public PlayObject.PlayObjectColor SubType;
        public int Left;

        public bool IsCompleted()
        {
            return Left <= 0;
        }
    }

    /// <summary>
    /// Turns the level's objectives into the ones played and counts them down.
    /// </summary>
    public class LevelObjectives : MonoBehaviour
    {
        public static LevelObjectives instance;

        public List<AnalizedObjective> AnalizedObjectives = new List<AnalizedObjective>();

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Only objectives switched on count. CollectColor asks for TotalCount pieces of each of
        /// TotalTypes colours picked at random from the level's colours.
        /// </summary>
        public void Analize(List<ObjectiveData> objectives, int colors)
        {
            AnalizedObjectives.Clear();
            foreach (var data in objectives)
            {
                if (!data.IsOn)
                    continue;
                if (data.ObjectiveType != GameHandler.LevelObjective.CollectColor)
                {
                    AnalizedObjectives.Add(new AnalizedObjective { ObjectiveType = data.ObjectiveType, Left = data.TotalCount });
                    continue;
                }
                var free = new List<PlayObject.PlayObjectColor>();
                for (int i = 1; i <= colors; i++)
                    free.Add((PlayObject.PlayObjectColor)i);
                for (int i = 0; i < data.TotalTypes && free.Count > 0; i++)
                {
                    var pick = Random.Range(0, free.Count);
                    AnalizedObjectives.Add(new AnalizedObjective { ObjectiveType = data.ObjectiveType, SubType = free[pick], Left = data.TotalCount });
                    free.RemoveAt(pick);
                }
            }
        }

        public void Collect(GameHandler.LevelObjective type, PlayObject.PlayObjectColor color = PlayObject.PlayObjectColor.Non)
        {
            foreach (var objective in AnalizedObjectives)
                if (objective.ObjectiveType == type && objective.SubType == color && objective.Left > 0)
                    objective.Left--;
        }

        public bool AllCompleted()
        {
            return AnalizedObjectives.TrueForAll(o => o.IsCompleted());
        }

        public int KeysWanted()
        {
            int keys = 0;
            foreach (var objective in AnalizedObjectives)
                if (objective.ObjectiveType == GameHandler.LevelObjective.TakeKey)
                    keys += objective.Left;
            return keys;
        }
    }
}
