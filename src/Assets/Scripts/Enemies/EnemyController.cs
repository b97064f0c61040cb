/*
 * Resets the Health of every Enemy, inactive ones included, so enemies deactivated by Die are
 * reset too.
 */
using UnityEngine;

namespace Enemies
{
    public class EnemyController : MonoBehaviour
    {
        public void ResetEnemyHealth()
        {
            foreach (var enemy in FindObjectsByType<Enemy>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                enemy.GetComponent<Health>().Reset();
            }
        }
    }
}
