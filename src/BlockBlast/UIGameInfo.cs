/*
 * Every frame, rewrites the three texts from GameHandler.instance and LevelObjectives.instance,
 * one line per played objective: its kind, colour and count left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BlockBlast.UI
{
    /// <summary>
    /// Shows the moves left, the score and the objectives still open.
    /// </summary>
    public class UIGameInfo : MonoBehaviour
    {
        public Text MovesText;
        public Text ScoreText;
        public Text ObjectivesText;

        private void Update()
        {
            MovesText.text = GameHandler.instance.MaxMoves.ToString();
            ScoreText.text = GameHandler.instance.ScoreMade.ToString();
            var text = "";
            // Objectives other than CollectColor print their colour as Non, since Analize leaves
            // SubType at its default.
            foreach (var objective in LevelObjectives.instance.AnalizedObjectives)
                text += objective.ObjectiveType + " " + objective.SubType + " " + objective.Left + "\n";
            ObjectivesText.text = text;
        }
    }
}
