using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BubbleShooter
{
    /// <summary>
    /// With GameHandler.BotTest it plays the level in GameBbl ten times, keeping each play's moves
    /// and score, then goes back to the editor, which evaluates them.
    /// </summary>
    public class BotHandler : MonoBehaviour
    {
        public static BotHandler instance;

        public static List<int> BotMoves;
        public static List<int> BotScores;

        public int Plays = 10;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Tries aims from 15 to 165 degrees and shoots at random among those that land the shot in
        /// the biggest group of its colour.
        /// </summary>
        void Update()
        {
            GameHandler game = GameHandler.instance;
            if (!GameHandler.BotTest || !game.CanShoot)
                return;

            var best = new List<Vector3>();
            int bestCount = 0;
            for (int angle = 15; angle <= 165; angle += 3)
            {
                Vector3 direction = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                int cell;
                game.Trace(direction, out cell);
                int count = game.Group(cell, n => game.TypeAt(n) == game.ShotColor).Count;
                if (count > bestCount)
                {
                    bestCount = count;
                    best.Clear();
                }
                if (count == bestCount)
                    best.Add(direction);
            }

            game.Shoot(best[Random.Range(0, best.Count)]);
        }

        public void OnFinishPlay(int moves, int score)
        {
            BotMoves.Add(moves);
            BotScores.Add(score);

            SceneManager.LoadScene(BotMoves.Count < Plays ? "GameBbl" : "BubbleShooterBuilder");
        }
    }
}
