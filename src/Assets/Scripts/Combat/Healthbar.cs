/*
 * Sets an image's fill to value over maxHp, so 3 of 4 fills 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

public class Healthbar : MonoBehaviour
{
    public Image representation;

    private void Awake()
    {
    }

    public void UpdateHealthbar(int value, int maxHp)
    { 
        representation.fillAmount = (float)value / maxHp;
    }
        
}
