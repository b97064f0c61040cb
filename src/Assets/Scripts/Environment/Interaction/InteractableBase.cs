/*
 * By default, shows the interactText canvas when a 2D collider enters this trigger and hides it on
 * exit and in Awake; subclasses define Interact.
 */
using UnityEngine;

public abstract class InteractableBase : MonoBehaviour
{
    public Canvas interactText; 
        
    public abstract void Interact();
        
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        interactText.enabled = true;
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        interactText.enabled = false;
    }
        
    protected void Awake()
    {
        interactText.enabled = false;
    }
}
