/*
 * Shows a ball-count label and pulses its scale when shown or hidden, skipping the animation while
 * Bot.IsActive() is true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BrickShooter
{
    public class BallsCount : MonoBehaviour
    {
        public Text txt;
        Vector3 showV;
        public void SetText(string text)
        {
            txt.text = text;
        }
        public void Show()
        {
            if (!Bot.IsActive())
            {
                StartCoroutine(ShowHideC(true));
            }
        }

        public void Hide()
        {
            if (!Bot.IsActive())
            {
                StartCoroutine(ShowHideC(false));
            }
        }

        IEnumerator ShowHideC(bool show)
        {
            // The first run caches the resting scale (showV is zero until then), so later pulses
            // start from it even if an earlier one was interrupted.
            showV = showV.x < 0.00001f ? transform.localScale : showV;

            float startTime = Time.time;
            float normalize = 0;
            Vector3 start, mid, end;
            start = showV;
            // Both directions grow to 110% and return to the resting scale: show grows for 0.4 s
            // and settles in 0.1 s, hide does the reverse.
            mid = showV * 1.1f;
            end = showV;

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / (show ? 0.4f : 0.1f);
                normalize = normalize > 1 ? 1 : normalize;
                transform.localScale = Vector3.Lerp(start, mid, normalize);
                yield return null;
            }

            normalize = 0;
            startTime = Time.time;
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / (show ? 0.1f : 0.4f);
                normalize = normalize > 1 ? 1 : normalize;
                transform.localScale = Vector3.Lerp(mid, end, normalize);
                yield return null;
            }
        }
    }
}
