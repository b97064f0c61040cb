/*
 * Sets and clears bool parameters on the Animator found on the same object, either by name or by
 * hash.
 */
using UnityEngine;

public class DecoupledAnimator : MonoBehaviour
{
    public Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
    
    public void TransitionTo(string to, string from)
    {
        Debug.Log(from + " : " + to);
        // The source is cleared before the target is set, so passing the same parameter twice
        // leaves it true.
        animator.SetBool(from, false);
        animator.SetBool(to, true);
    }
    public void TransitionTo(int to, int from)
    {
        animator.SetBool(from, false);
        animator.SetBool(to, true);
    }

    public void TransitionTo(int to)
    {
        animator.SetBool(to, true);
    }

    public void TransitionTo(string to)
    {
        animator.SetBool(to, true);
    }
    
    public void TransitionFrom(int from)
    {
        animator.SetBool(from, false);
    }
    
    public void TransitionFrom(string from)
    {
        animator.SetBool(from, false);
    }
}
