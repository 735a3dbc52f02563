// Stand-in of Prime31 TransitionKit (screen transitions): no transition is drawn; the host or a test
// raises onTransitionComplete with RaiseTransitionComplete(). See README.md.
using System;
using UnityEngine;

namespace Prime31.TransitionKit
{
    public class TransitionKit : MonoBehaviour
    {
        public static event Action onTransitionComplete;

        public static void RaiseTransitionComplete()
        {
            if (onTransitionComplete != null) onTransitionComplete();
        }
    }
}
