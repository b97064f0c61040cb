/*
 * A cage that opens only for a player carrying a Key: entering its trigger shows the open or
 * locked prompt, and InteractionEvent consumes the key, enables the DateVatten collider and hides
 * the cage.
 */
using UnityEngine;
using Environment;

public class Cage : Interactable
{
	public DateVatten vatten;
	public Key key;
	public RectTransform canOpen;
	public RectTransform cantOpen;

	public override void Interact()
	{
		interactionEvent.Invoke();
	}

	private void Awake()
	{
		base.Awake();
		vatten = FindFirstObjectByType<DateVatten>();
		canOpen.gameObject.SetActive(false);
		cantOpen.gameObject.SetActive(false);
		// The DateVatten stays unreachable until the cage is opened.
		vatten.GetComponent<Collider2D>().enabled = false;
	}

	protected override void OnTriggerEnter2D(Collider2D other)
	{
		base.OnTriggerEnter2D(other);
		if (!other.CompareTag("Albin"))
		{
			return;
		}

		// The key is searched for among the player's children, so carrying one means it is
		// parented to the player.
		var k = other.GetComponentInChildren<Key>();
		if (k != null)
		{
			key = k;
			canOpen.gameObject.SetActive(true);
		}
		else
		{
			cantOpen.gameObject.SetActive(true);
		}
	}

	public void InteractionEvent()
	{
		if (cantOpen.gameObject.activeSelf)
		{
			return;
		}

		if (canOpen.gameObject.activeSelf)
		{
			key.Consume();
			vatten.GetComponent<Collider2D>().enabled = true;
			gameObject.SetActive(false);
		}
	}

	protected override void OnTriggerExit2D(Collider2D other)
	{
		base.OnTriggerExit2D(other);
		canOpen.gameObject.SetActive(false);
		cantOpen.gameObject.SetActive(false);
	}
}
