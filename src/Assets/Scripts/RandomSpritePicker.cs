/*
 * Forwards PickSprite calls to whatever listeners are wired to the dmg event.
 */
using UnityEngine;
using UnityEngine.Events;

public class RandomSpritePicker : MonoBehaviour
{
    public UnityEvent dmg;

    public void PickSprite()
    {
        dmg.Invoke();
    }
}
