using System.Collections.Generic;
using BlockBlast;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.Builder
{
    /// <summary>
    /// Keeps one ObjectiveData per objective type and copies values between it and the UI fields.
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
        /// Finds or creates each type's entry, so repeated syncs never duplicate these five.
        /// Starting from an empty list, they are added in this order. int.Parse throws on empty or
        /// non-numeric field text.
        /// </summary>
        public void SyncFromUi()
        {
            int bringDownTypesInput = int.Parse(BringDownTypesInput.text);
            int bringDownTypesCount = int.Parse(BringDownTypesCount.text);

            ObjectiveData objectiveData = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.BringDown)
                {
                    objectiveData = ObjectivesDataList[i];
                    break;
                }
            }
            if (objectiveData == null)
            {
                objectiveData = new ObjectiveData();
                ObjectivesDataList.Add(objectiveData);
            }

            objectiveData.ObjectiveType = GameHandler.LevelObjective.BringDown;
            objectiveData.TotalTypes = bringDownTypesInput;
            objectiveData.TotalCount = bringDownTypesCount;
            // On only when both the type count and the amount are positive.
            objectiveData.IsOn = bringDownTypesInput > 0 && bringDownTypesCount > 0;


            int collectColorTypesInput = int.Parse(CollectColorTypesInput.text);
            int collectColorTypesCount = int.Parse(CollectColorTypesCount.text);

            ObjectiveData objectiveData1 = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectColor)
                {
                    objectiveData1 = ObjectivesDataList[i];
                    break;
                }
            }
            if (objectiveData1 == null)
            {
                objectiveData1 = new ObjectiveData();
                ObjectivesDataList.Add(objectiveData1);
            }

            objectiveData1.ObjectiveType = GameHandler.LevelObjective.CollectColor;
            objectiveData1.TotalTypes = collectColorTypesInput;
            objectiveData1.TotalCount = collectColorTypesCount;
            objectiveData1.IsOn = collectColorTypesInput > 0 && collectColorTypesCount > 0;


            ObjectiveData objectiveData2 = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectIce)
                {
                    objectiveData2 = ObjectivesDataList[i];
                    break;
                }
            }
            if (objectiveData2 == null)
            {
                objectiveData2 = new ObjectiveData();
                ObjectivesDataList.Add(objectiveData2);
            }

            objectiveData2.ObjectiveType = GameHandler.LevelObjective.CollectIce;
            objectiveData2.IsOn = DestroyIceToggle.isOn;
            objectiveData2.TotalCount = 0;
            // The toggle only enables counting. The target is the number of cells with main type
            // 8.
            if (objectiveData2.IsOn)
            {
                int totalCountTemp = 0;
                for (int i = 0; i < LevelBuilderHandler.instance.AllCells.Count; i++)
                    if (LevelBuilderHandler.instance.AllCells[i].MainType == 8)
                        totalCountTemp++;
                objectiveData2.TotalCount = totalCountTemp;
            }
            // Turned off again when the board has no such cells.
            objectiveData2.IsOn = objectiveData2.IsOn ? objectiveData2.TotalCount > 0 : false;

            int boxCollect = int.Parse(DestroyBoxInput.text);
            ObjectiveData objectiveData3 = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectBox)
                {
                    objectiveData3 = ObjectivesDataList[i];
                    break;
                }
            }
            if (objectiveData3 == null)
            {
                objectiveData3 = new ObjectiveData();
                ObjectivesDataList.Add(objectiveData3);
            }
            objectiveData3.ObjectiveType = GameHandler.LevelObjective.CollectBox;
            objectiveData3.TotalCount = boxCollect;
            objectiveData3.IsOn = boxCollect > 0;

            ObjectiveData objectiveData4 = null;
            for (int i = 0; i < ObjectivesDataList.Count; i++)
            {
                if (ObjectivesDataList[i].ObjectiveType == GameHandler.LevelObjective.CollectJelly)
                {
                    objectiveData4 = ObjectivesDataList[i];
                    break;
                }
            }
            if (objectiveData4 == null)
            {
                objectiveData4 = new ObjectiveData();
                ObjectivesDataList.Add(objectiveData4);
            }
            objectiveData4.ObjectiveType = GameHandler.LevelObjective.CollectJelly;
            // Jelly has no UI control. It is always derived from cells with main type 9 and is on
            // whenever any exist.
            objectiveData4.TotalCount = 0;
            for (int i = 0; i < LevelBuilderHandler.instance.AllCells.Count; i++)
            {
                if (LevelBuilderHandler.instance.AllCells[i].MainType == 9)
                    objectiveData4.TotalCount++;
            }
            objectiveData4.IsOn = objectiveData4.TotalCount > 0;
        }
        /// <summary>
        /// Only types present in the list are written. Fields for absent types keep their previous
        /// text, and the ice toggle takes IsOn rather than a count.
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
