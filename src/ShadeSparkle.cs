/*
 * Sparkle image that spins constantly in a random direction. It repeatedly fades and grows in over
 * one second, then fades and shrinks out over one second, with a random 0.3 to 2 second pause
 * between cycles. The first cycle starts immediately or after such a pause, with even odds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShadeSparkle : MonoBehaviour
{

    Image image;
    float direction;
    Color transparent = new Color(1, 1, 1, 0);
    Vector3 targetScale;

    void Start()
    {
        image = GetComponent<Image>();
        // Integer Range(0, 2) yields 0 or 1, so each direction is equally likely.
        direction = Random.Range(0, 2) == 1 ? 1 : -1;
        image.color = transparent;
        targetScale = Vector3.one * Random.Range(0.5f, 1f);
        transform.localScale = Vector3.zero;
        var delay = Random.Range(0, 2) == 1 ? 0f : GetDelay();
        StartCoroutine(ShowHide(delay));
    }

    private float GetDelay()
    {
        return Random.Range(0.3f, 2f);
    }

    void Update()
    {
        // Spins at 200 degrees per second regardless of frame rate.
        transform.localEulerAngles += new Vector3(0, 0, direction) * 200f * Time.deltaTime;
    }

    IEnumerator ShowHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        var totalTime = 1f;
        var startTime = Time.time;

        var normalize = 0f;
        while (normalize < 1)
        {
            // normalize can exceed 1 on the last frame, but Lerp clamps it, so each phase ends
            // exactly at its target.
            normalize = (Time.time - startTime) / totalTime;
            image.color = Color.Lerp(transparent, Color.white, normalize);
            transform.localScale = Vector3.Lerp(Vector3.zero, targetScale, normalize);
            yield return null;
        }
        startTime = Time.time;
        normalize = 0f;
        while (normalize < 1)
        {
            normalize = (Time.time - startTime) / totalTime;
            image.color = Color.Lerp(Color.white, transparent, normalize);
            transform.localScale = Vector3.Lerp(targetScale, Vector3.zero, normalize);
            yield return null;
        } 
        // Starts a new cycle with a fresh random pause, so the effect loops for as long as the
        // object lives.
        StartCoroutine(ShowHide(GetDelay()));
    }
}
