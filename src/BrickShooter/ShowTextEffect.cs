/*
 * Pops an object in and out by scale and then destroys it. It grows from zero to 110% of its
 * resting scale in 0.4 s and settles to 100% in 0.1 s. It then swells back to 110% in 0.1 s and
 * shrinks to zero in 0.4 s.
 */
using UnityEngine;
using System.Collections;

namespace BrickShooter
{
	public class ShowTextEffect : MonoBehaviour {

	Vector3 showV;
	Vector3 hideV = Vector3.zero;

	public void OnEnable () {
		// The resting scale is captured on the first enable; an x below 0.00001 counts as not yet
		// recorded.
		showV = showV.x < 0.00001f ? transform.localScale : showV;
		StartCoroutine (ShowHideC());
	}

	IEnumerator ShowHideC()
	{
		float startTime = Time.time;
		float normalize = 0;
		Vector3 start = hideV;
		Vector3 mid = showV * 1.1f;
		Vector3 end = showV;
		while (normalize < 1)
		{
			normalize = (Time.time - startTime) / 0.4f;
			normalize = normalize > 1 ? 1 : normalize;
			transform.localScale = Vector3.Lerp(start, mid, normalize);
			yield return null;
		}

		normalize = 0;
		startTime = Time.time;
		while (normalize < 1)
		{
			normalize = (Time.time - startTime) / 0.1f;
			normalize = normalize > 1 ? 1 : normalize;
			transform.localScale = Vector3.Lerp(mid, end, normalize);
			yield return null;
		}
		

		start = showV;
		mid = showV * 1.1f;
		end = hideV;
		normalize = 0;
		startTime = Time.time;
		while (normalize < 1)
		{
			normalize = (Time.time - startTime) / 0.1f;
			normalize = normalize > 1 ? 1 : normalize;
			transform.localScale = Vector3.Lerp(start, mid, normalize);
			yield return null;
		}

		normalize = 0;
		startTime = Time.time;
		while (normalize < 1)
		{
			normalize = (Time.time - startTime) / 0.4f;
			normalize = normalize > 1 ? 1 : normalize;
			transform.localScale = Vector3.Lerp(mid, end, normalize);
			yield return null;
		}

		// Destroyed after the last phase, so each instance plays only once.
		Destroy(gameObject);
	} 
}


    
}
