/*
 * Counts and relays two animation-finished signals: each public Call method adds one to its own
 * counter and then raises the matching event, but only when a handler is attached.
 */
using UnityEngine;

namespace MatchThree
{
    public class AnimationListener : MonoBehaviour
    {
        public int raiseCountDestroy, raiseCountChange;
        public event System.Action OnDestroyAnimFinish;
        public event System.Action OnChangeAnimFinish;

        public void OnDestroyAnimFinishCall()
        {
            raiseCountDestroy++;
            if (OnDestroyAnimFinish != null)
                OnDestroyAnimFinish.Invoke();
        }
        public void OnChangeAnimFinishCall()
        {
            raiseCountChange++;
            if (OnChangeAnimFinish != null)
                OnChangeAnimFinish.Invoke();
        }
    }
}
