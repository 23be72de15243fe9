/*
 * Runs unattended playtests over a range of levels and writes the average number of shots per
 * level back into each level file. A single instance persists across scene loads. It starts the
 * first level through the builder's play path, then fires shots at random x positions until a play
 * ends. Each level is played ten times, reloading the game scene between plays, while the lowest,
 * highest and total shot counts accumulate. After the tenth play the average is saved as the
 * level's moves value, the statistics reset, and the next level in the range is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BrickShooter.Builder;
using SimpleJSON;

namespace BrickShooter
{
    public class Bot:MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later copy destroys itself, so IsActive only reports whether
        /// some bot exists.
        /// </summary>
        public static Bot instance;
        private int current_level;
        private int max_level;

        /// <summary>
        /// Shots in the current play: zeroed in OnCanStartPlay, incremented once per simulated
        /// shot, and read when the play finishes.
        /// </summary>
        public int moves_used = 0;
        /// <summary>
        /// OnLevelChange starts this at int.MaxValue, so the first finished play of a level always
        /// replaces it.
        /// </summary>
        private int lowest_moves;
        private int highest_moves;
        private int total_moves;

        /// <summary>
        /// Plays begun for the current level. It ends the level at ten and is the divisor for the
        /// average.
        /// </summary>
        private int plays = 0;

        private void Awake()
        {
            if (instance == null)
            {
                // The counters must survive the LoadScene calls between plays and between levels.
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }


        public static bool IsActive()
        {
            return instance != null;
        }

        public void BotPlay()
        {
            // Clears the statistics before the first level.
            OnLevelChange();

            current_level = LevelBuilderHandler.instance.BotLevelStart;
            // The end is exclusive because it is checked with <. Start 5 with count 3 plays
            // levels 5 to 7.
            max_level = current_level + LevelBuilderHandler.instance.BotLevelCount;
            // PlayLevel reads the level number from this field, so writing it here is how the
            // start level is chosen.
            LevelBuilderHandler.instance.LevelInputField.text = current_level.ToString();

            // If the level file reads as "null", PlayLevel returns without loading a scene, and no
            // play starts.
            LevelBuilderHandler.instance.PlayLevel();


        }

        void OnLevelChange()
        {
            lowest_moves = int.MaxValue;
            highest_moves = 0;
            total_moves = 0;
            plays = 0;
        }

        /// <summary>
        /// Begins one play: zeroes the shot count, counts the play and queues the first shot.
        /// </summary>
        public void OnCanStartPlay()
        {
            moves_used = 0;
            plays++;
            OnCanShootBall();
        }

        public void OnFinishPlay(bool win)
        {

            StartCoroutine(FinishPlayRoutine(win));
        }

        /// <summary>
        /// The statistics are recorded one frame after OnFinishPlay is called, through the initial
        /// yield.
        /// </summary>
        IEnumerator FinishPlayRoutine(bool win)
        {
            yield return null;
            lowest_moves = moves_used < lowest_moves ? moves_used : lowest_moves;
            highest_moves = moves_used > highest_moves ? moves_used : highest_moves;
            total_moves += moves_used;

            // plays is incremented at each start, so the tenth finish ends the level; earlier
            // finishes reload the same level for another play.
            if (plays == 10)
            {
                OnFinishLevelPlays();
            }
            else
                SceneManager.LoadScene("BrickShooterGame");
        }


        public void OnCanShootBall()
        {
            StartCoroutine(ShootBallRoutine());
        }

        /// <summary>
        /// Each shot waits 0.1 s, counts a move, then releases at the lowest shoot height through
        /// the same OnMouseUp path as player input. With left at -3 and right at 3, x is any value
        /// from -3 to 3.
        /// </summary>
        IEnumerator ShootBallRoutine()
        {
            yield return new WaitForSeconds(0.1f);

            moves_used++;
            float y = InputHandler.instance.GetLowestShootY();

            float left = Board.instance.LeftSpot.position.x;
            float right = Board.instance.RightSpot.position.x;

            Vector3 position = new Vector3(Random.Range(left, right), y, 0);
            InputHandler.instance.OnMouseUp(position);
        }

        void OnFinishLevelPlays()
        {
            // The logged average uses integer division: 205 moves over 10 plays logs 20.
            Debug.LogWarning("BOT Level " + current_level + " low " + lowest_moves + " high " + highest_moves + " avrg " + total_moves / plays);

            // Saving must come before OnLevelChange and current_level++, because SaveWithMoves
            // reads total_moves, plays and current_level.
            SaveWithMoves();
            OnLevelChange();
            current_level++;
            if (current_level < max_level)
            {
                string path = Application.dataPath + "/BrickShooter/JsonBrickShooter/";
                string toLoad = SaveAndReadFromFile.ReadFile(current_level, path);
                // If the next level file reads as "null", the bot stops here and the rest of the
                // range is not played.
                if (toLoad == "null")
                {
                    return;
                }

                JSONClass json = JSON.Parse(toLoad).AsObject;

                // Hands the level and its JSON to the game before the scene load, in the same way
                // as PlayLevel.
                OverRideEvents.instance.OnPressedPlayLevelButton(current_level, json);
                SceneManager.LoadScene("BrickShooterGame");
            }
            else
            {
                Debug.LogWarning("BOT Finish ");
            }
        }

        void SaveWithMoves()
        {
            string path = Application.dataPath + "/BrickShooter/JsonBrickShooter/";
            string toLoad = SaveAndReadFromFile.ReadFile(current_level, path);
            if (toLoad == "null")
            {
                Debug.LogError("BOT NO LEVEL " + current_level);
                return;
            }

            // Integer average: 187 moves over 10 plays stores "18". Only rules.moves changes; the
            // rest of the parsed JSON is written back as read.
            int newMoves = total_moves / plays;

            JSONClass json = JSON.Parse(toLoad).AsObject;

            json["rules"]["moves"] = newMoves.ToString();

            SaveAndReadFromFile.instance.WritingToFile(current_level.ToString(), json.ToString(), path);
        }
    }
}
