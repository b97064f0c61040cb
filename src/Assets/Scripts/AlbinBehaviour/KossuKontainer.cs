using UnityEngine;

namespace AlbinBehaviour
{
    // The kossus that ride on Albin; each one picked up shows the next.
    public class KossuKontainer : MonoBehaviour
    {
        public GameObject[] kossus;
        public int count;

        public void OnKossuAdded(DateVatten vatten)
        {
            kossus[count].SetActive(true);
            count++;
        }
    }
}
