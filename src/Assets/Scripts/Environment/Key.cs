using UnityEngine;

namespace Environment
{
    public class Key : MonoBehaviour
    {
        // Albin takes the key by touching it: it goes with him and stops taking part in physics.
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Albin"))
            {
                return;
            }
            transform.SetParent(other.transform);
            GetComponent<Collider2D>().enabled = false;
        }

        public void Consume()
        {
            gameObject.SetActive(false);
        }
    }
}
