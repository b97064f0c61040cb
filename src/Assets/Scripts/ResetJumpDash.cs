/*
 * A pickup that resets Albin's ability cooldowns when the tagged Albin collider stays in its
 * trigger, then plays effects and hides itself. FixedUpdate times the pickup and restores the
 * sprite and collider once cooldown passes.
 */
using UnityEngine;

public class ResetJumpDash : MonoBehaviour
{
    public Albin albin;
    public ParticleSystem pSys;
    public float cooldown;
    private bool consumed;
    private float timeSinceConsume;
    
    public SpriteRenderer sr;
    public Collider2D coll;
    
    [SerializeField] private AudioSource beerSoundEffect;

    private void Awake()
    {
        coll = GetComponent<Collider2D>();
    }
    private void FixedUpdate()
    {
        if (!consumed)
        {
            return;
        }
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so the timer advances once per
        // physics tick.
        timeSinceConsume += Time.deltaTime;
        if (timeSinceConsume > cooldown)
        {
            Enable();
        }
    }

    private void Enable()
    {
        sr.enabled = true;
        consumed = false;
        timeSinceConsume = 0;
        coll.enabled = true;
    }

    private void Consume()
    {
        pSys.Play();
        sr.enabled = false;
        consumed = true;
        beerSoundEffect.Play();
        // Disabling the collider stops further trigger calls, so each respawn grants one reset.
        coll.enabled = false;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (!other.CompareTag("Albin"))
        {
            return;
        }
        albin.ResetAbilityCooldowns();
        Consume();
    }
}
