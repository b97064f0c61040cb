/*
 * Runs the callback, then waits intervalSeconds, repeating until the coroutine running it is
 * stopped.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Routines
{
    public static class CustomRoutines
    {
        public static IEnumerator SlowUpdate(this MonoBehaviour behaviour, Action callback, float intervalSeconds)
        {
            // Built once and reused, so each wait allocates nothing new.
            WaitForSeconds yieldInstruction = new WaitForSeconds(intervalSeconds);
            while (true)
            {
                callback.Invoke();
                yield return yieldInstruction;
            }
        }
    }
}
