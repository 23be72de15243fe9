using UnityEngine;
using UnityEngine.UI;

namespace BlockBlast
{
    /// <summary>
    /// Fills an editor's objective fields with a random colour objective when a level is saved
    /// without any.
    /// </summary>
    public class RandomLevelGenerater : MonoBehaviour
    {
        public static RandomLevelGenerater instance;

        public InputField CollectColorTypesInput;
        public InputField CollectColorTypesCount;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// One or two colours, 10 to 30 pieces of each.
        /// </summary>
        public void SetRandomObjectives()
        {
            CollectColorTypesInput.text = Random.Range(1, 3).ToString();
            CollectColorTypesCount.text = Random.Range(10, 31).ToString();
        }
    }
}
