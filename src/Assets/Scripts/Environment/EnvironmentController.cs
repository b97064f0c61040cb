/*
 * Calls ResetTimer on every ObjectPooler on an active object; poolers on inactive objects are
 * skipped.
 */
using UnityEngine;

namespace Environment
{
    public class EnvironmentController : MonoBehaviour
    {
        public void ResetLevelEnvironment()
        {
            foreach (var pooler in FindObjectsByType<ObjectPooler>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                pooler.ResetTimer();
            }
        }
    }
}
