using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace BrickShooter
{
	/// <summary>
	/// Runs a level: builds the board from LevelJson, counts moves and score, ends each turn once
	/// every ball is back, and decides the win (every collect block gone, or the score reached
	/// when there are none) or the loss (no moves left).
	/// </summary>
	public class GameHandler : MonoBehaviour
	{
		public static GameHandler instance;
		public static JSONClass LevelJson;
		public static int LevelNumber;

		public event Action OnAllBallsReturnedEvent;

		public int collectBlocks;
		public int maxScore;
		public int Score;
		public int Moves;
		public Text MovesText, ScoreText;

		private bool collectLevel;
		private bool doubleDamage;
		private bool turn;
		private List<Projectile> inAir = new List<Projectile>();

		void Awake()
		{
			instance = this;
		}

		void Start()
		{
			Board.instance.CreateGrid(LevelJson);
			collectLevel = collectBlocks > 0;
			Moves = int.Parse(LevelJson["rules"]["moves"]);
			Shooter.instance.SetUp();
			ShowTexts();
			StartCoroutine(WaitBoardC(true));
		}

		void ShowTexts()
		{
			MovesText.text = Moves.ToString();
			ScoreText.text = Score.ToString();
		}

		public void AddScore(int score)
		{
			Score += score;
			ShowTexts();
		}

		public int GetAdjustedDamage(int damage)
		{
			return doubleDamage ? damage * 2 : damage;
		}

		public void OnBlockDestroy(Block block)
		{
			AddScore(10);
			if (block.type == Block.BlockType.BlockCollect)
				collectBlocks--;
		}

		public void OnAddMoveGift()
		{
			Moves++;
			ShowTexts();
		}

		/// <summary>
		/// Damage is doubled until the end of the turn.
		/// </summary>
		public void OnDoubleDamageGift()
		{
			doubleDamage = true;
		}

		public void OnMoveStart()
		{
			Moves--;
			turn = true;
			ShowTexts();
		}

		public void OnProjectileInAir(Projectile projectile)
		{
			if (!inAir.Contains(projectile))
				inAir.Add(projectile);
		}

		public void OnProjectileHitBottom(Projectile projectile)
		{
			inAir.Remove(projectile);
		}

		/// <summary>
		/// A stopped or falling ball stays counted in the air until it reaches the bottom.
		/// </summary>
		public void OnProjectileFall(Projectile projectile)
		{
		}

		public void OnProjectileWaitToFall(Projectile projectile)
		{
		}

		void Update()
		{
			if (!turn || !Shooter.instance.FinishShoot || inAir.Count > 0)
				return;
			turn = false;
			if (OnAllBallsReturnedEvent != null)
				OnAllBallsReturnedEvent();
			doubleDamage = false;
			bool won = collectLevel ? collectBlocks <= 0 : Score >= maxScore;
			if (won || Moves <= 0)
			{
				OnFinish(won);
				return;
			}
			Board.instance.Finish = false;
			Board.instance.MoveOneDown();
			StartCoroutine(WaitBoardC(false));
		}

		IEnumerator WaitBoardC(bool first)
		{
			while (!Board.instance.Finish)
				yield return null;
			if (first)
			{
				if (Bot.IsActive())
					Bot.instance.OnCanStartPlay();
				yield break;
			}
			Shooter.instance.AllProjectilesReady();
			if (Bot.IsActive())
				Bot.instance.OnCanShootBall();
		}

		void OnFinish(bool win)
		{
			PlayerPrefs.SetInt("lstgmwn", win ? 1 : 0);
			Debug.Log("BrickShooter level " + LevelNumber + (win ? " won" : " lost") + ", score " + Score + ", moves left " + Moves);
			if (Bot.IsActive())
				Bot.instance.OnFinishPlay(win);
		}
	}
}
