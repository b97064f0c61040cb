/*
 * Drives one enemy through the Health events wired in Awake. Each physics step it walks along x
 * toward the object tagged Albin, and it damages Albin while touching him. When hurt it is knocked
 * back and flashes, and its movement stays off until IsDamageable is true again. Death deactivates
 * it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Enemies
{
    // Walks toward Albin and hurts him on touch; flashes and is knocked back when hit; gone at 0.
    public class Enemy : DamageableBehaviour
    {
        [SerializeField] private Rigidbody2D rb;
        [SerializeField] private SpriteRenderer sr;
        private Transform _albin;

        private void Awake()
        {
            health = GetComponent<Health>();
            health.onPlayerHurt.AddListener(ApplyDamage);
            health.onPlayerDeath.AddListener(() => StartCoroutine(Die()));
            // An active object tagged Albin must exist when the enemy wakes.
            _albin = GameObject.FindWithTag("Albin").transform;
        }

        private void FixedUpdate()
        {
            timeSinceHit += Time.deltaTime;
            Move();
        }

        protected override void Move()
        {
            if (disableMovement)
            {
                return;
            }
            var velocity = rb.velocity;
            // Only the direction is used: Albin at x 3 with the enemy at 5 gives -moveSpeed, and
            // equal x gives +moveSpeed since Sign(0) is 1. Vertical speed is kept.
            velocity.x = Mathf.Sign(_albin.position.x - transform.position.x) * moveSpeed;
            rb.velocity = velocity;
        }

        protected override IEnumerator Jump()
        {
            yield break;
        }

        private void OnCollisionStay2D(Collision2D other)
        {
            if (other.gameObject.CompareTag("Albin"))
            {
                other.gameObject.GetComponent<Health>().TakeDamage(damage, transform.position);
            }
        }

        protected override void ApplyDamage(Vector2 hitFrom)
        {
            timeSinceHit = 0;
            StartCoroutine(OnDamageTaken(IsDamageable, hitFrom));
            StartCoroutine(Flash(IsDamageable, 0.05f, sr));
        }

        protected override IEnumerator OnDamageTaken(Func<bool> predicate, Vector2 hitFrom)
        {
            disableMovement = true;
            rb.velocity = new Vector2(Mathf.Sign(transform.position.x - hitFrom.x) * knockbackMultiplier, 0f);
            // Move is skipped until then, so the knockback velocity is not overwritten.
            yield return new WaitUntil(predicate);
            disableMovement = false;
        }

        public override IEnumerator Die()
        {
            gameObject.SetActive(false);
            yield break;
        }
    }
}
