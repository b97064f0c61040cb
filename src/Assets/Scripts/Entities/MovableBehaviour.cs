/*
 * Abstract base holding serialized movement tuning; subclasses implement Move and a
 * coroutine-style Jump.
 */
using System.Collections;
using UnityEngine;

public abstract class MovableBehaviour : MonoBehaviour
{
    [SerializeField] protected float moveSpeed;
    [SerializeField] protected float jumpForce;
    [SerializeField] protected float acceleration;

    protected abstract void Move();
    protected abstract IEnumerator Jump();
}
