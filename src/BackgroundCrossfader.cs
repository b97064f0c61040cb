/*
 * Each fixed step compares the player's height with the first and second markers and crossfades to
 * the neighbouring background when a marker is crossed; the current background is picked by name,
 * and each crossfade returns the new current one.
 */
using UnityEngine;

public class BackgroundCrossfader : MonoBehaviour
{
	public BackgroundImage current;
	public Albin albin;
	public Transform first;
	public Transform second;

	private void FixedUpdate()
	{
		var pos = albin.transform.position.y;
		if (current.name == "Huvudratt")
		{
			if (pos < first.position.y)
			{
				current = current.Crossfade(current, current.fadeFrom);
			}

			// After a downward switch the new current's fadeTo is checked, but the player is still
			// below second, so nothing changes.
			current = CheckAndCrossfade(current, pos, second.position.y, current.fadeTo);
		}
		else if (current.name == "Forratt")
		{
			current = CheckAndCrossfade(current, pos, first.position.y, current.fadeTo);
		}
		else if (current.name == "Efterratt")
		{
			if (pos < second.position.y && pos >= first.position.y)
			{
				current = current.Crossfade(current, current.fadeFrom);
			}

			if (pos < first.position.y)
			{
				// Falling below first from Efterratt steps back twice, passing Huvudratt and
				// ending on its fadeFrom.
				current = current.Crossfade(current, current.fadeFrom);
				current = current.Crossfade(current, current.fadeFrom);
			}
		}
	}

	private BackgroundImage CheckAndCrossfade(BackgroundImage c, float currentPositionY, float targetPositionY,
		BackgroundImage targetFade)
	{
		if (currentPositionY > targetPositionY)
		{
			c = c.Crossfade(c, targetFade);
		}

		return c;
	}
}
