using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

namespace BubbleShooter
{
    /// <summary>
    /// Plays the level in GameBbl on the editor's hex grid: 10 columns by 50 rows, cell id x * 50 + y.
    /// The static fields carry the level across scene loads.
    /// </summary>
    public class GameHandler : MonoBehaviour
    {
        public static GameHandler instance;

        public static bool Editor;
        public static bool BotTest;
        public static string CurrentLevelData;
        public static int CurrentLevel;

        public GameObject BallPrefab;
        public Transform Shooter;
        public Text ScoreText;
        public Text MovesText;

        public float BallSize = 0.5f;
        public float TopY = 4.5f;
        public float Speed = 15f;

        public int Moves;
        public int MaxMoves;
        public int Score;
        public int ShotColor;
        public bool CanShoot;

        int[] types = new int[500];
        GameObject[] balls = new GameObject[500];
        GameObject shot;
        List<Vector3> path;
        int landCell;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            JSONNode json = JSON.Parse(CurrentLevelData);
            MaxMoves = int.Parse(json["mmax"].Value);

            for (int c = 0; c < 500; c++)
            {
                string value = json["g"][(c / 50).ToString()][(c % 50).ToString()].Value;
                if (Valid(c / 50, c % 50) && value.Length > 0)
                    Place(c, int.Parse(value.Split('-')[0]));
            }

            NextShot();
        }

        void Update()
        {
            if (path != null)
            {
                Fly();
            }
            else if (CanShoot && !BotTest)
            {
                Vector3 aim = Camera.main.ScreenToWorldPoint(Input.mousePosition) - Shooter.position;
                if (Input.GetMouseButton(0) && aim.y > 0)
                    Shooter.up = aim;
                if (Input.GetMouseButtonUp(0))
                    Shoot(aim);
            }
        }

        static bool Valid(int x, int y)
        {
            return x >= 0 && x < 10 && y >= 1 && y < 50 && !(y % 2 == 1 && x == 0);
        }

        /// <summary>
        /// The six cells around c, as LevelBuilderGridCell.SetNeighbors links them.
        /// </summary>
        static List<int> Neighbors(int c)
        {
            int x = c / 50, y = c % 50;
            int rowShift = y % 2 == 0 ? 0 : -1;
            var list = new List<int>();
            int[] xs = { x - 1, x + 1, x + rowShift, x + rowShift + 1, x + rowShift, x + rowShift + 1 };
            int[] ys = { y, y, y - 1, y - 1, y + 1, y + 1 };
            for (int i = 0; i < 6; i++)
            {
                if (Valid(xs[i], ys[i]))
                    list.Add(xs[i] * 50 + ys[i]);
            }
            return list;
        }

        Vector3 Position(int c)
        {
            int x = c / 50, y = c % 50;
            return new Vector3((y % 2 == 0 ? BallSize * 0.5f : 0) + BallSize * x - BallSize * 5, TopY - BallSize * 0.85f * y, 0);
        }

        public int TypeAt(int c)
        {
            return types[c];
        }

        /// <summary>
        /// Cells reached from start through cells that pass the test; start itself is always in.
        /// </summary>
        public List<int> Group(int start, System.Func<int, bool> test)
        {
            var group = new List<int> { start };
            for (int i = 0; i < group.Count; i++)
            {
                foreach (int n in Neighbors(group[i]))
                {
                    if (!group.Contains(n) && test(n))
                        group.Add(n);
                }
            }
            return group;
        }

        GameObject NewBall(int type, Vector3 position)
        {
            GameObject ball = Instantiate(BallPrefab);
            ball.transform.position = position;
            ball.GetComponent<SpriteRenderer>().sprite = type <= 6 ? ReferanceHandler.instance.Balls[type - 1]
                : type == 7 ? ReferanceHandler.instance.BallBlock : type == 8 ? ReferanceHandler.instance.BallIce : ReferanceHandler.instance.BallSpike;
            ball.SetActive(true);
            return ball;
        }

        void Place(int c, int type)
        {
            if (type == 0)
                return;
            types[c] = type;
            balls[c] = NewBall(type, Position(c));
        }

        void Remove(int c, int points)
        {
            types[c] = 0;
            Destroy(balls[c]);
            Score += points;
        }

        /// <summary>
        /// The next shot takes a colour still on the board; the game ends when none is left or
        /// the moves are used up.
        /// </summary>
        void NextShot()
        {
            var colors = new List<int>();
            for (int c = 0; c < 500; c++)
            {
                if (types[c] >= 1 && types[c] <= 6 && !colors.Contains(types[c]))
                    colors.Add(types[c]);
            }

            ScoreText.text = Score.ToString();
            MovesText.text = (MaxMoves - Moves).ToString();

            if (colors.Count == 0 || Moves >= MaxMoves)
            {
                End(colors.Count == 0);
                return;
            }

            ShotColor = colors[Random.Range(0, colors.Count)];
            shot = NewBall(ShotColor, Shooter.position);
            CanShoot = true;
        }

        public void Shoot(Vector3 direction)
        {
            if (!CanShoot || direction.y <= 0)
                return;

            // A shot too flat to reach a ball or row 1 sticks nowhere and is not taken.
            List<Vector3> points = Trace(direction, out landCell);
            if (landCell < 0)
                return;

            CanShoot = false;
            Moves++;
            path = points;

            if (BotTest)
                Land();
        }

        /// <summary>
        /// Follows a shot from the shooter, bouncing off the side walls, until it touches a ball or
        /// reaches row 1. Returns the turning points and the empty cell it sticks to.
        /// </summary>
        public List<Vector3> Trace(Vector3 direction, out int cell)
        {
            var points = new List<Vector3>();
            Vector3 p = Shooter.position;
            direction.z = 0;
            direction = direction.normalized * BallSize * 0.1f;
            float wall = BallSize * 4.5f;

            for (int i = 0; i < 3000; i++)
            {
                p += direction;
                if (Mathf.Abs(p.x) > wall)
                {
                    p.x = Mathf.Sign(p.x) * wall;
                    direction.x = -direction.x;
                    points.Add(p);
                }
                if (p.y >= TopY - BallSize * 0.85f || Nearby(p, true) >= 0)
                    break;
            }

            points.Add(p);
            cell = Nearby(p, false);
            return points;
        }

        /// <summary>
        /// With balls set: a ball that p touches, or -1. Otherwise the nearest empty cell to p that
        /// is in row 1 or next to a ball.
        /// </summary>
        int Nearby(Vector3 p, bool balls)
        {
            int row = Mathf.RoundToInt((TopY - p.y) / (BallSize * 0.85f));
            int best = -1;
            float bestDistance = balls ? BallSize * 0.9f : float.MaxValue;

            for (int y = row - 2; y <= row + 2; y++)
            {
                for (int x = 0; x < 10; x++)
                {
                    if (!Valid(x, y))
                        continue;
                    int c = x * 50 + y;
                    if (balls != (types[c] != 0))
                        continue;
                    if (!balls && y != 1 && !Neighbors(c).Exists(n => types[n] != 0))
                        continue;
                    float distance = Vector3.Distance(Position(c), p);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = c;
                    }
                }
            }
            return best;
        }

        void Fly()
        {
            float step = Speed * Time.deltaTime;
            while (path.Count > 0 && step > 0)
            {
                Vector3 position = shot.transform.position;
                float distance = Vector3.Distance(position, path[0]);
                if (distance > step)
                {
                    shot.transform.position = position + (path[0] - position) * (step / distance);
                    return;
                }
                shot.transform.position = path[0];
                path.RemoveAt(0);
                step -= distance;
            }

            if (path.Count == 0)
                Land();
        }

        /// <summary>
        /// The shot sticks; three or more of its colour pop (10 each), then every ball no longer
        /// connected to row 1 drops (20 each).
        /// </summary>
        void Land()
        {
            path = null;
            Destroy(shot);
            Place(landCell, ShotColor);

            List<int> same = Group(landCell, n => types[n] == ShotColor);
            if (same.Count >= 3)
            {
                foreach (int c in same)
                    Remove(c, 10);

                var held = new List<int>();
                for (int x = 1; x < 10; x++)
                {
                    if (types[x * 50 + 1] != 0 && !held.Contains(x * 50 + 1))
                        held.AddRange(Group(x * 50 + 1, n => types[n] != 0));
                }
                for (int c = 0; c < 500; c++)
                {
                    if (types[c] != 0 && !held.Contains(c))
                        Remove(c, 20);
                }
            }

            NextShot();
        }

        void End(bool win)
        {
            CanShoot = false;
            PlayerPrefs.SetInt("lstgmwn", win ? 1 : 0);
            Debug.Log((win ? "won" : "lost") + " level " + CurrentLevel + " moves " + Moves + " score " + Score);

            if (BotTest)
                BotHandler.instance.OnFinishPlay(Moves, Score);
            else if (Editor)
            {
                // A game played by hand leaves no bot results for the editor to evaluate.
                BotHandler.BotMoves = null;
                SceneManager.LoadScene("BubbleShooterBuilder");
            }
        }
    }
}
