/*
 * Keeps the level's objective list in step with the builder's UI fields. SyncFromUi finds or
 * appends one entry each for the bring-down, collect-color, ice, box and jelly objectives. It
 * fills them from the input fields or by counting cells in LevelBuilderHandler.AllCells.
 * SyncUiFromList writes the list back into the fields after a load. Each type is found by its
 * first match, so only the first of any duplicates is updated. mainType and subType are never set
 * here and keep whatever a loaded list held.
 */
using System.Collections.Generic;
using BlockBlast;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.Builder
{
    public class LevelBuilderObjectives : MonoBehaviour
    {
        public static LevelBuilderObjectives instance;

        public InputField BringDownTypesInput;
        public InputField BringDownTypesCount;
        public InputField CollectColorTypesInput;
        public InputField CollectColorTypesCount;
        public Toggle DestroyIceToggle;
        public InputField DestroyBoxInput;

        /// <summary>
        /// LevelBuilderHandler.LoadLevel may replace this list as a whole. On a first sync, entries
        /// are appended in the order bring-down, collect-color, ice, box, jelly.
        /// </summary>
        public List<ObjectiveData> ObjectivesDataList = new List<ObjectiveData>();

        private void Awake()
        {
            instance = this;
        }

        public void SyncFromUi()
        {
            // A field that does not hold an integer throws. Objectives updated before that point
            // keep their changes, and later ones stay as they were.
            int bringDownTypesInput = int.Parse(BringDownTypesInput.text);
            int bringDownTypesCount = int.Parse(BringDownTypesCount.text);

            ObjectiveData bringDown = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.BringDown)
                {
                    bringDown = ObjectivesDataList[i];
                    break;
                }
            }
            if (bringDown == null)
            {
                bringDown = new ObjectiveData();
                ObjectivesDataList.Add(bringDown);
            }

            bringDown.ObjectiveType = GameHandler.LevelObjective.BringDown;
            bringDown.TotalTypes = bringDownTypesInput;
            bringDown.TotalCount = bringDownTypesCount;
            // On only when both values are positive. For example, 3 types with a count of 0 stores
            // both numbers but leaves the objective off.
            bringDown.IsOn = bringDownTypesInput > 0 && bringDownTypesCount > 0;


            int collectColorTypesInput = int.Parse(CollectColorTypesInput.text);
            int collectColorTypesCount = int.Parse(CollectColorTypesCount.text);

            ObjectiveData color = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectColor)
                {
                    color = ObjectivesDataList[i];
                    break;
                }
            }
            if (color == null)
            {
                color = new ObjectiveData();
                ObjectivesDataList.Add(color);
            }

            color.ObjectiveType = GameHandler.LevelObjective.CollectColor;
            color.TotalTypes = collectColorTypesInput;
            color.TotalCount = collectColorTypesCount;
            color.IsOn = collectColorTypesInput > 0 && collectColorTypesCount > 0;


            ObjectiveData ice = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectIce)
                {
                    ice = ObjectivesDataList[i];
                    break;
                }
            }
            if (ice == null)
            {
                ice = new ObjectiveData();
                ObjectivesDataList.Add(ice);
            }

            ice.ObjectiveType = GameHandler.LevelObjective.CollectIce;
            ice.IsOn = DestroyIceToggle.isOn;
            ice.TotalCount = 0;
            // The ice count is the number of cells with main type 8. For example, with the toggle
            // on and 5 such cells, TotalCount is 5.
            if (ice.IsOn)
            {
                int totalCountTemp = 0;
                for (int i = 0; i < LevelBuilderHandler.instance.AllCells.Count; i++)
                    if (LevelBuilderHandler.instance.AllCells[i].MainType == 8)
                        totalCountTemp++;
                ice.TotalCount = totalCountTemp;
            }
            // With the toggle on but no type 8 cells, the objective is turned back off.
            ice.IsOn = ice.IsOn ? ice.TotalCount > 0 : false;

            int boxCollect = int.Parse(DestroyBoxInput.text);
            ObjectiveData box = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectBox)
                {
                    box = ObjectivesDataList[i];
                    break;
                }
            }
            if (box == null)
            {
                box = new ObjectiveData();
                ObjectivesDataList.Add(box);
            }
            box.ObjectiveType = GameHandler.LevelObjective.CollectBox;
            // The box count comes from the field, not from counting cells on the board.
            box.TotalCount = boxCollect;
            box.IsOn = boxCollect > 0;

            ObjectiveData jelly = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectJelly)
                {
                    jelly = ObjectivesDataList[i];
                    break;
                }
            }
            if (jelly == null)
            {
                jelly = new ObjectiveData();
                ObjectivesDataList.Add(jelly);
            }
            jelly.ObjectiveType = GameHandler.LevelObjective.CollectJelly;
            jelly.TotalCount = 0;
            // Jelly has no UI control. It is counted from cells of main type 9 on every sync and
            // is on whenever any exist.
            for (int i = 0; i < LevelBuilderHandler.instance.AllCells.Count; i++)
            {
                if (LevelBuilderHandler.instance.AllCells[i].MainType == 9)
                    jelly.TotalCount++;
            }
            jelly.IsOn = jelly.TotalCount > 0;
        }
        /// <summary>
        /// Fields for types missing from the list keep their old text. Ice only sets the toggle,
        /// and its count is recounted at the next SyncFromUi. Jelly has no field.
        /// </summary>
        public void SyncUiFromList()
        {
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.BringDown)
                {
                    BringDownTypesInput.text = ObjectivesDataList[i].TotalTypes.ToString();
                    BringDownTypesCount.text = ObjectivesDataList[i].TotalCount.ToString();
                }
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectColor)
                {
                    CollectColorTypesInput.text = ObjectivesDataList[i].TotalTypes.ToString();
                    CollectColorTypesCount.text = ObjectivesDataList[i].TotalCount.ToString();
                }
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectIce)
                    DestroyIceToggle.isOn = ObjectivesDataList[i].IsOn;

                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectBox)
                    DestroyBoxInput.text = ObjectivesDataList[i].TotalCount.ToString();
            }
        }
    }

}
