/*
 * Plays a timed slide-in, hold and slide-out of the panel, then invokes a callback; other code
 * reaches the panel through the static instance set in Awake. Show runs the sequence as a
 * coroutine, so the object must be active, and SetObjectiveCount shifts the objective row sideways
 * by count.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BlockBlast
{
    public class UIStartObjectivesPanel : MonoBehaviour
    {
        public static UIStartObjectivesPanel instance;

        public RectTransform objectiveParent;
        public RectTransform[] objectiveRect;

        private void Awake()
        {
            instance = this;
        }

        public void Show(Action cb)
        {
            StartCoroutine(ShowAndHide(cb));
        }

        /// <summary>
        /// Adds 35 to the row's local x for a count of 1 or 3 and nothing for other counts; the
        /// offset is added to the current position, so each call shifts it again.
        /// </summary>
        public void SetObjectiveCount(int count)
        {
            float xPos = 0;

            if (count == 3)
            {
                xPos = 35;
            }

            if (count == 1)
            {
                xPos = 35;
            }

            objectiveParent.transform.localPosition += new Vector3(xPos, 0, 0);
        }

        /// <summary>
        /// After a 0.5 s delay: a 0.4 s slide from the start position to a 10-unit overshoot, 0.1 s
        /// back to zero, a 1 s hold, 0.1 s past zero to -10, then 0.4 s to the negated start, so
        /// the panel leaves on the side opposite to where it came in.
        /// </summary>
        IEnumerator ShowAndHide(Action cb)
        {
            yield return new WaitForSeconds(0.5f);
            float startTime = Time.time;
            float normalize = 0;
            Vector3 startPos = transform.localPosition;
            Vector3 tilt = new Vector3(10, 0, 0);
            float slideDuration = 0.4f;
            float tiltDuration = 0.1f;
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / slideDuration;
                normalize = normalize > 1 ? 1 : normalize;
                transform.localPosition = Vector3.Lerp(startPos, tilt, normalize);
                yield return null;
            }

            startTime = Time.time;
            normalize = 0;

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / tiltDuration;
                normalize = normalize > 1 ? 1 : normalize;
                transform.localPosition = Vector3.Lerp(tilt, Vector3.zero, normalize);
                yield return null;
            }

            yield return new WaitForSeconds(1);

            startTime = Time.time;
            normalize = 0;

            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / tiltDuration;
                normalize = normalize > 1 ? 1 : normalize;
                transform.localPosition = Vector3.Lerp(Vector3.zero, -tilt, normalize);
                yield return null;
            }

            startTime = Time.time;
            normalize = 0;
            while (normalize < 1)
            {
                normalize = (Time.time - startTime) / slideDuration;
                normalize = normalize > 1 ? 1 : normalize;
                transform.localPosition = Vector3.Lerp(-tilt, -startPos, normalize);
                yield return null;
            }

            if (cb != null)
                cb();
        }

    }
}
