/*
 * Tracks an object's hitpoints against _hpMax, mirrors them in the representation image's fill and
 * briefly shows the canvas on every hit or heal step. TakeDamage and the healing coroutine share
 * _waitRoutine, restarting the timed display so that overlapping changes extend it rather than
 * stack. Awake, OnEnable and Reset each refill hitpoints and hide the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

[System.Serializable]
public class Health : MonoBehaviour
{
    
    [SerializeField] public int hitpoints;
    
    [FormerlySerializedAs("OnPlayerDeath")] public UnityEvent onPlayerDeath = new UnityEvent();
    [FormerlySerializedAs("OnPlayerHurt")] public DamageEvent onPlayerHurt = new DamageEvent();
    public UnityEvent onPlayerHeal;
    
    public Canvas canvas;
    public Image representation;
    public int _hpMax;
    private Coroutine _waitRoutine;
    private bool disableCanvas;

    private DamageableBehaviour db;

    private void Awake()
    {
        db = GetComponent<DamageableBehaviour>();
        hitpoints = _hpMax;
        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
        }
        canvas.enabled = false;
    }

    private void OnEnable()
    {
        hitpoints = _hpMax;
        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
        }
        disableCanvas = false;
        canvas.enabled = false;
    }

    public void Reset()
    {
        hitpoints = _hpMax;
        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
        }
        disableCanvas = false;
        canvas.enabled = false;
    }

    /// <summary>
    /// Does nothing at all while the DamageableBehaviour on the same object reports that it cannot
    /// be damaged.
    /// </summary>
    public void TakeDamage(int damage, Vector2 hitFrom)
    {
        
        if (!db.IsDamageable())
        {
            return;
        }
        
        
        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
        }
        _waitRoutine = StartCoroutine(ShowCanvas());

        onPlayerHurt.Invoke(hitFrom);
        hitpoints -= damage;
        // The float cast keeps the fraction from collapsing to zero, so 7 of 10 gives 0.7.
        representation.fillAmount = (float)hitpoints/_hpMax;

        if (hitpoints > 0)
        {
            return;
        }

        // Reached at zero or below, for example 3 hitpoints taking 5 leaves -2; after the event,
        // hitpoints refill to _hpMax.
        onPlayerDeath.Invoke();
        hitpoints = _hpMax;
        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
        }
    }

    /// <summary>
    /// Adds one hitpoint per second, with half a second before and half after each step, so healing
    /// from 6 of 10 takes four seconds.
    /// </summary>
    private IEnumerator IncrementHealth()
    {
        while (hitpoints != _hpMax)
        {
            if (_waitRoutine != null)
            {
                StopCoroutine(_waitRoutine);
            }
            _waitRoutine = StartCoroutine(ShowCanvas());
            yield return new WaitForSeconds(0.5f);
            hitpoints++;
            onPlayerHeal.Invoke();
            representation.fillAmount = (float)hitpoints/_hpMax;
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void HealToFull()
    {
        StartCoroutine(IncrementHealth());
    }
    

    private IEnumerator ShowCanvas()
    {
        // Set by Disable and cleared again by OnEnable or Reset.
        if (disableCanvas)
        {
            canvas.enabled = false;
            yield break;
        }
        canvas.enabled = true;
        yield return new WaitForSeconds(2);
        canvas.enabled = false;
    }

    public void Disable()
    {
        disableCanvas = true;
    }
}
