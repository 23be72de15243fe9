/*
 * Runs the player's launcher and its queue of balls. SetUp sizes the launcher to one board cell
 * and spawns three balls. ShootProjectile orders the balls by StartDamage and fires them in turn
 * from FirePos. AllProjectilesReady merges in balls that arrived mid-turn, then Position moves the
 * launcher above the board bottom at the balls' average x. PositionC glides the balls to that
 * spot, reopens CanShoot and shows the count. CanShoot decides where OnNewProjectile files a ball,
 * and FinishShoot marks whether the firing loop has ended.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BrickShooter
{
	public class Shooter : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last Shooter to wake is the one other code reaches.
	/// </summary>
	public static Shooter instance;
	
	public float ShootDelay;
	public SpriteRenderer SizeRef;
	public List<BallPathScript> BallPathObjects = new List<BallPathScript>();
	public Transform FirePos;
	public Transform BallPathParent;
	public GameObject BallPathPrefab;
	public GameObject ProjectilePrefab;
	public GameObject ProjectilePrefab2;
	public GameObject ProjectilePrefab3;
	public List<Projectile> Projectiles = new List<Projectile>();
	/// <summary>
	/// Balls reported while CanShoot is false wait here until AllProjectilesReady merges them.
	/// </summary>
	public List<Projectile> PendingProjectiles = new List<Projectile>();
	public List<Projectile> ProjectilesToShootBot = new List<Projectile>();
	public bool CanShoot;
	public bool FinishShoot;
	public BallsCount ballsCount;
	public MagnetButton magnet;
	public BottomPanel bottomPanel;
	public bool IsSuperAim;

	void Awake()
	{
		instance = this;
		IsSuperAim = false;
	}
	
	public void SetUp()
	{
		// Scales the launcher so SizeRef's bounds span one board cell in x and y.
		transform.localScale = new Vector3(Board.instance.CellSize / SizeRef.bounds.size.x, Board.instance.CellSize / SizeRef.bounds.size.y, 0);
		gameObject.SetActive(true);
		Position();
		CanShoot = true;
		FinishShoot = true;
		// Each starting ball is a fresh ProjectilePrefab instance parked at FirePos.
		for (int i = 0; i < 3; i++)
		{
			Projectile proj = Instantiate<GameObject>(ProjectilePrefab).GetComponent<Projectile>();
			proj.gameObject.SetActive(true);
			proj.transform.position = FirePos.position;
			Projectiles.Add(proj);
			proj.SetColorPath ();
		}
	}

	public void OnNewProjectile(Projectile proj)
	{
		// CanShoot stays false from ShootProjectile until PositionC finishes, so balls gained
		// during a turn are held back.
		if (CanShoot)
			Projectiles.Add(proj);
		else
			PendingProjectiles.Add(proj);
	}

	void ShowCount()
	{
		// The count appears only after the firing loop has set FinishShoot; if the balls settle
		// before that, no count is shown.
		if (!FinishShoot)
			return;
		ballsCount.gameObject.SetActive(true);
		ballsCount.transform.position = transform.position + new Vector3(Board.instance.CellSize * 0.25f, Board.instance.CellSize * 0.25f, 0);
		ballsCount.SetText(Projectiles.Count.ToString());
		ballsCount.Show();
		magnet.Hide();
		bottomPanel.Show();
	}

    void Position()
    {
    	float avaragePosition = 0;
    	// With no balls the average stays 0, so the launcher sits at x 0.
    	if (Projectiles.Count > 0)
    	{
    		for (int i = 0; i < Projectiles.Count; i++)
    			avaragePosition += Projectiles[i].transform.position.x;
    		avaragePosition /= Projectiles.Count;
    	}
    	Vector3 position = Board.instance.GetBottom();
    	position.x = avaragePosition;
        transform.position = position + new Vector3(0, Board.instance.CellSize * 0.5f,0);
        StartCoroutine(PositionC(transform.position));
    }

    public void ShootProjectile(Vector3 direction)
    {
		GameHandler.instance.OnMoveStart();
    	CanShoot = false;
    	bool changed = false;
    	// Bubble sort, descending by StartDamage, so the strongest balls fire first; damages 1, 3,
    	// 2 become 3, 2, 1.
    	do
    	{
    		changed = false;
    		if(Projectiles.Count > 1)
    		for (int i = Projectiles.Count - 1; i >= 1; i--)
    		{
    			Projectile proj = Projectiles[i];
    			Projectile prevProj = Projectiles[i - 1];
    			if (proj.StartDamage > prevProj.StartDamage)
    			{
    				Projectiles[i] = prevProj;
    				Projectiles[i - 1] = proj;
    				changed = true;
    			}
    		}		
    	}while(changed);
    	
    	StartCoroutine(ShootProjectileC(direction));
    }

    IEnumerator ShootProjectileC(Vector3 direction)
    {
    	bottomPanel.Hide();
    	FinishShoot = false;
    	if(Projectiles.Count < 3)
    		ballsCount.Hide();
    	for (int i = 0; i < Projectiles.Count; i++)
		{
			// Each ball is listed here and removed just before its turn, so the list holds the
			// balls still waiting in this loop.
			ProjectilesToShootBot.Add(Projectiles[i]);
		}
    	for (int i = 0; i < Projectiles.Count; i++)
		{
			ProjectilesToShootBot.Remove(Projectiles[i]);
			// A ball still in flight is skipped, not relaunched.
			if (Projectiles[i].inAir)
			{
				Debug.Log ("In AIR");
				continue;
			}
			Projectiles[i].transform.position = FirePos.position;
    		Projectiles[i].Shoot(direction, i);
    		ballsCount.SetText((Projectiles.Count - (i + 1)).ToString());
			// Hides the counter once two balls remain; with 5 balls, i = 2 sets the text to 2 and
			// then hides it. With fewer than 3 balls this never matches, so the counter was hidden
			// before the loop.
			if (Projectiles.Count >= 2 && i == Projectiles.Count - 3)
				ballsCount.Hide();
			
			// With the bot active, every ball is fired in the same frame.
			if (!Bot.IsActive())
				yield return new WaitForSeconds(ShootDelay);
		}
		FinishShoot = true;
		magnet.Show();
    }

    public void AllProjectilesReady()
    {
    	if (PendingProjectiles.Count > 0)
    	{
    		for (int i = 0; i < PendingProjectiles.Count; i++)
    		{
    			// The Contains check keeps a ball from being queued twice.
    			if(!Projectiles.Contains(PendingProjectiles[i]))
    				Projectiles.Add(PendingProjectiles[i]);
    		}
    		PendingProjectiles.Clear();
    	}
        Position();
    }

    IEnumerator PositionC(Vector3 position)
    {
    	float startTime = Time.time;
    	float normalize = 0;
    	
    	// Bot mode snaps the balls into place without yielding, so CanShoot is true before
    	// StartCoroutine returns.
    	if (Bot.IsActive())
    	{
    		for (int i = 0; i < Projectiles.Count; i++)
			{
				Projectiles[i].transform.position = position;
			}
    	}
    	else
    	while (normalize < 1)
    	{
    		// Squared ease over 0.3 s: at 0.15 s the factor is 0.25. Each frame lerps from the
    		// ball's current position, so the balls close in faster than the factor alone
    		// suggests.
    		normalize = (Time.time - startTime) / 0.3f;
    		normalize *= normalize;
    		normalize = normalize > 1 ? 1 : normalize;
    		for (int i = 0; i < Projectiles.Count; i++)
			{
			Projectiles[i].transform.position = Vector3.Lerp(Projectiles[i].transform.position, position, normalize);
			}
    		yield return null;
    	}
    	
    	CanShoot = true;
    	ShowCount();
    }

    #region Trajectory
    
	public void ShowBallPath(ShootBallData data)
	{
		for (int i = 0; i < BallPathObjects.Count; i ++)
		{
			BallPathObjects[i].gameObject.SetActive(false);
		}
		// The list is emptied after hiding its objects, so each path point takes a new object from
		// ReferanceHandler.Get; null data just clears the path.
		BallPathObjects.Clear();
		if (data == null)
			return;
		for (int i = 0; i < data.PathPoints.Count; i++)
		{
			if (BallPathObjects.Count <= i)
			{
				GameObject pathObj = ReferanceHandler.Get(BallPathPrefab);
				pathObj.SetActive(true);
				pathObj.transform.SetParent(BallPathParent);
				BallPathObjects.Add(pathObj.GetComponent<BallPathScript>());
			}
			BallPathObjects[i].transform.position = data.PathPoints[i];
			BallPathObjects[i].SetIndex(i);
		}
		
	}
	#endregion
    }
}
