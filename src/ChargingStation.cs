/// <summary>
/// Fires its interaction event once, then ignores further use until Reset clears drained.
/// </summary>
public class ChargingStation : Interactable
{
    public bool drained;

    public override void Interact()
    {
        if (drained)
        {
            return;
        }
        interactionEvent.Invoke();
        drained = true;
    }

    public void Reset()
    {
        drained = false;
    }
}
