/*
 * Plays a short scale pulse on a button when it is shown or hidden, and does nothing while
 * Bot.IsActive() is true. The first call records the current localScale as the resting scale, and
 * each pulse grows to 110% of it and settles back. shown is set when a pulse starts, so repeated
 * Show or Hide calls are ignored until the opposite call comes.
 */
namespace BrickShooter
{
    using System.Collections;
    using UnityEngine;

    public class MagnetButton : MonoBehaviour
    {
        private Vector3 showV;

        private bool shown;

        public void Show()
        {
            if (Bot.IsActive())
            {
                return;
            }

            if (shown)
            {
                return;
            }

            // showV starts as the zero vector, so the scale is captured only once. A call made
            // mid-pulse therefore never records an enlarged scale as the resting size.
            this.showV = this.showV.x < 0.00001f ? this.transform.localScale : this.showV;

            this.gameObject.SetActive(true);

            StartCoroutine(ShowHideC(true));
        }

        public void Hide()
        {
            if (Bot.IsActive())
            {
                return;
            }

            if (!shown)
            {
                return;
            }

            this.showV = this.showV.x < 0.00001f ? this.transform.localScale : this.showV;

            // Coroutines cannot start on an inactive object; it counts as hidden.
            if (!gameObject.activeInHierarchy) { shown = false; return; }

            StartCoroutine(ShowHideC(false));
        }

        private IEnumerator ShowHideC(bool show)
        {
            shown = show;

            var startTime = Time.time;
            var normalize = 0f;

            var start = showV;
            var mid = showV * 1.1f;
            var end = showV;

            while (normalize < 1)
            {
                // Showing grows over 0.4 s and settles over 0.1 s. Hiding reverses these two
                // durations.
                normalize = (Time.time - startTime) / (show ? 0.4f : 0.1f);
                normalize = normalize > 1 ? 1 : normalize;

                this.transform.localScale = Vector3.Lerp(start, mid, normalize);

                yield return null;
            }

            normalize = 0f;

            startTime = Time.time;

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / (show ? 0.1f : 0.4f);
                normalize = normalize > 1 ? 1 : normalize;

                this.transform.localScale = Vector3.Lerp(mid, end, normalize);

                yield return null;
            }
        }
    }
}
