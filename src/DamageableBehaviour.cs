/*
 * Base for anything that can take damage: it keeps the hit timer and invulnerability length,
 * declares the damage, hit and death hooks subclasses implement, and supplies a shared flashing
 * coroutine. DamageEvent is the UnityEvent type that carries the hit position.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public abstract class DamageableBehaviour : MovableBehaviour
{
	protected float timeSinceHit;
	[SerializeField] protected float timeInvulnerable;
	[SerializeField]
	protected bool disableMovement;
	[SerializeField] protected int damage;
	public Health health;
	[SerializeField] protected float knockbackMultiplier;

	protected abstract IEnumerator OnDamageTaken(Func<bool> predicate, Vector2 hitFrom);
	protected abstract void ApplyDamage(Vector2 hitFrom);
	public abstract IEnumerator Die();

	protected virtual IEnumerator PrimaryAttack()
	{
		yield return 0;
	}

	protected virtual IEnumerator SecondaryAttack()
	{
		yield return 0;
	}

	/// <summary>
	/// Alternates alpha between 0.1 and 1 every interval; the predicate is checked once per full
	/// cycle, so the sprite always ends opaque. At 0.05 seconds it blinks ten times a second.
	/// </summary>
	protected static IEnumerator Flash(Func<bool> predicate, float interval, SpriteRenderer sr)
	{
		var color = sr.color;
		while (!predicate())
		{
			color.a = 0.1f;
			sr.color = color;
			yield return new WaitForSeconds(interval);
			color.a = 1f;
			sr.color = color;
			yield return new WaitForSeconds(interval);
		}
	}

	public virtual bool IsDamageable()
	{
		// The comparison is strict, so the player is damageable only after more than
		// timeInvulnerable seconds.
		return timeInvulnerable < timeSinceHit;
	}

	protected virtual void Death()
	{
	}
}

[Serializable]
public class DamageEvent : UnityEvent<Vector2>
{
}
