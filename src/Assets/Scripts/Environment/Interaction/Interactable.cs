/*
 * Variants of InteractableBase that each expose a UnityEvent taking zero to four typed arguments,
 * which subclasses can invoke as interactionEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class Interactable: InteractableBase
{
    public UnityEvent interactionEvent;
}

public abstract class Interactable<T0>: InteractableBase
{
    public UnityEvent<T0> interactionEvent;
}

public abstract class Interactable<T0, T1> : InteractableBase
{
    public UnityEvent<T0, T1> interactionEvent;
}

public abstract class Interactable<T0, T1, T2> : InteractableBase
{
    public UnityEvent<T0, T1, T2> interactionEvent;
}

public abstract class Interactable<T0, T1, T2, T3> : InteractableBase
{
    public UnityEvent<T0, T1, T2, T3> interactionEvent;
}
