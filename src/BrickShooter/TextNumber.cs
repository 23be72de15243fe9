/*
 * Draws a number as a white TextMesh over black copies, and can play a short hit popup that rises
 * and then hides itself.
 */
using UnityEngine;
using System.Collections;

namespace BrickShooter
{
	public class TextNumber : MonoBehaviour {

	public int order;
	TextMesh white;
	public TextMesh[] blacks;
	
	void Awake()
	{
		white = GetComponent<TextMesh>();
		// White sorts one above the blacks so it draws in front of them.
		GetComponent<Renderer>().sortingOrder = order + 1;
		for (int i = 0; i < blacks.Length; i ++)
			blacks[i].GetComponent<Renderer>().sortingOrder = order;
	}
	
	public void SetText(string text)
	{
		white.text = text;
		for (int i = 0; i < blacks.Length; i ++)
			blacks[i].text = text;
	}
		
	
	public void ShowHit(string damage)
	{
		transform.eulerAngles = Vector3.zero;
		SetText(damage);
		StartCoroutine(ShowHitC());
	}
	
	IEnumerator ShowHitC()
	{
		float startTime = Time.time;
		float normalize = 0;
		Vector3 startPos = transform.position;
		Vector3 endPos = transform.position + new Vector3(0, Board.instance.CellSize * 0.2f, 0);
		while (normalize < 1)
		{
			// Rises 0.2 of a cell over 0.3 s; the object is then deactivated rather than
			// destroyed.
			normalize = (Time.time - startTime) / 0.3f;
			transform.position = Vector3.Lerp(startPos,endPos,normalize);
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
}
