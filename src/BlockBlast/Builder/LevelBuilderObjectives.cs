/*
 * Keeps the level editor's objective list and its input fields in step, in both directions.
 * SyncFromUi reads the fields and the editor's cells into the list, creating a missing entry
 * through Get, so after it runs each of the five objective types has exactly one entry.
 * SyncUiFromList writes stored entries back into the fields. Jelly has no field and its target
 * always comes from the cells.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BlockBlast.Builder
{
    /// <summary>
    /// The editor's objectives panel: one ObjectiveData per objective type, copied to and from
    /// its fields.
    /// </summary>
    public class LevelBuilderObjectives : MonoBehaviour
    {
        public static LevelBuilderObjectives instance;

        public InputField BringDownTypesInput;
        public InputField BringDownTypesCount;
        public InputField CollectColorTypesInput;
        public InputField CollectColorTypesCount;
        public Toggle DestroyIceToggle;
        public InputField DestroyBoxInput;

        public List<ObjectiveData> ObjectivesDataList = new List<ObjectiveData>();

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Ice and jelly targets are the counts of cells of main type 8 and 9.
        /// </summary>
        public void SyncFromUi()
        {
            var bringDown = Get(GameHandler.LevelObjective.BringDown);
            // int.Parse throws FormatException on an empty or non-numeric field, so every numeric
            // field needs a whole number before this runs.
            bringDown.TotalTypes = int.Parse(BringDownTypesInput.text);
            bringDown.TotalCount = int.Parse(BringDownTypesCount.text);
            // Both values must be positive: 2 types with a count of 0 leaves the objective off.
            bringDown.IsOn = bringDown.TotalTypes > 0 && bringDown.TotalCount > 0;

            var color = Get(GameHandler.LevelObjective.CollectColor);
            color.TotalTypes = int.Parse(CollectColorTypesInput.text);
            color.TotalCount = int.Parse(CollectColorTypesCount.text);
            color.IsOn = color.TotalTypes > 0 && color.TotalCount > 0;

            var ice = Get(GameHandler.LevelObjective.CollectIce);
            // With the toggle off, the ice target is 0 and the objective is off, however many
            // type-8 cells exist.
            ice.TotalCount = DestroyIceToggle.isOn ? CountCells(8) : 0;
            ice.IsOn = ice.TotalCount > 0;

            var box = Get(GameHandler.LevelObjective.CollectBox);
            box.TotalCount = int.Parse(DestroyBoxInput.text);
            box.IsOn = box.TotalCount > 0;

            var jelly = Get(GameHandler.LevelObjective.CollectJelly);
            jelly.TotalCount = CountCells(9);
            jelly.IsOn = jelly.TotalCount > 0;
        }

        private ObjectiveData Get(GameHandler.LevelObjective type)
        {
            // Find returns the first entry of that type, or null when there is none.
            var data = ObjectivesDataList.Find(o => o.ObjectiveType == type);
            if (data == null)
            {
                data = new ObjectiveData();
                data.ObjectiveType = type;
                ObjectivesDataList.Add(data);
            }
            return data;
        }

        private int CountCells(int mainType)
        {
            // Counts over all of LevelBuilderHandler's cells, so the result follows the current
            // layout.
            return LevelBuilderHandler.instance.AllCells.FindAll(c => c.MainType == mainType).Count;
        }

        public void SyncUiFromList()
        {
            foreach (var data in ObjectivesDataList)
            {
                if (data.ObjectiveType == GameHandler.LevelObjective.BringDown)
                {
                    BringDownTypesInput.text = data.TotalTypes.ToString();
                    BringDownTypesCount.text = data.TotalCount.ToString();
                }
                if (data.ObjectiveType == GameHandler.LevelObjective.CollectColor)
                {
                    CollectColorTypesInput.text = data.TotalTypes.ToString();
                    CollectColorTypesCount.text = data.TotalCount.ToString();
                }
                if (data.ObjectiveType == GameHandler.LevelObjective.CollectIce)
                    DestroyIceToggle.isOn = data.IsOn;
                if (data.ObjectiveType == GameHandler.LevelObjective.CollectBox)
                    DestroyBoxInput.text = data.TotalCount.ToString();
            }
        }
    }
}
