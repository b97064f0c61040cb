/*
 * Spawns copies of gObj at this transform's position from a pre-built pool of inactive instances.
 * A coroutine loop decides when to spawn: either after interval seconds of accumulated time, or,
 * with usePredicate, once the last spawned object, current, has been deactivated, optionally after
 * a further predicateDelay. Every spawn also waits for canSpawn, which SetDomain or UpdateCanSpawn
 * set. Each spawn is framed by two animate calls carrying the Open and Close hashes, with
 * animationStartOffset between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = System.Random;

public class ObjectPooler : MonoBehaviour
{
    Dictionary<string, Queue<GameObject>> _poolDictionary;

    public int size;

    public GameObject gObj;

    public float interval;
    public float predicateDelay;
    private float _time;
    public bool usePredicate;

    public GameObject current;

    [SerializeField] private bool canSpawn;
    public bool domainL;
    public bool domainR;
    
    public bool loop;

    public float animationStartOffset;
    public UnityEvent<int, int> animate;
    /// <summary>
    /// Animator hashes of "Close" and "Open", computed once in Awake and passed to animate in
    /// either order.
    /// </summary>
    private int Closed;
    private int Open;

    private WaitUntil _waitUntilCanSpawn;
    private WaitUntil _waitUntilAlternativePredicate;
    private WaitForSeconds _waitForAnimationOffset;
    private WaitForSeconds _waitForPredicateDelay;
    private WaitUntil _waitUntilInterval;
    
    /// <summary>
    /// Always false while spawning is blocked; otherwise true once current is inactive, which also
    /// holds at the start because current is the first pooled object and is still inactive.
    /// </summary>
    private bool AlternativePredicate()
    {
        if (!canSpawn) return false;
        return !current.activeSelf;
    }

    private void OnDrawGizmos()
    {
    }

    private void Awake()
    {
        if (gObj == null)
        {
            Debug.Log($"No GameObject attached to {name}");
            return;
        }

        // These yield objects are built once and reused by the loops; the lambda rereads canSpawn
        // each frame, but animationStartOffset is read only here.
        _waitUntilCanSpawn = new WaitUntil(() => canSpawn);
        // Animation Offset
        _waitForAnimationOffset = new WaitForSeconds(animationStartOffset);
        var classAnimator = GetComponentInChildren<DecoupledAnimator>();
        if (classAnimator != null)
            animate.AddListener(classAnimator.TransitionTo); 
        Closed = Animator.StringToHash("Close");
        Open = Animator.StringToHash("Open");

        
        _poolDictionary = new Dictionary<string, Queue<GameObject>>(size);
        CreatePool(gObj, size);
        current = _poolDictionary[gObj.name].Peek();

        if (usePredicate)
        {
            // With a positive predicateDelay, the loop waits that long after the predicate passes;
            // zero or less skips the extra wait.
            StartCoroutine(predicateDelay > 0
                ? WaitForSpawn(AlternativePredicate, predicateDelay)
                : WaitForSpawn(AlternativePredicate));
        }
        else
        {
            _waitUntilInterval = new WaitUntil(() => interval < _time);
            StartCoroutine(WaitForSpawn());
        }
  
    }

    private void OnEnable()
    {
        // Stops the loop started by Awake or by an earlier enable, so only one spawn loop runs.
        StopAllCoroutines();
        current = _poolDictionary[gObj.name].Peek();
        if (usePredicate)
        {
            StartCoroutine(predicateDelay > 0
                ? WaitForSpawn(AlternativePredicate, predicateDelay)
                : WaitForSpawn(AlternativePredicate));
        }
        else
        {
            _waitUntilInterval = new WaitUntil(() => interval < _time);
            StartCoroutine(WaitForSpawn());
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so _time advances by one
    /// fixed step per physics update.
    /// </summary>
    private void FixedUpdate() => _time += Time.deltaTime;

    private GameObject SpawnFromPool(string objectName, Vector2 pos, Quaternion rot)
    {
        if(!_poolDictionary.TryGetValue(objectName, out var queue)) return null;

        // An exhausted pool blocks further spawns until canSpawn is set again; this can happen
        // only when loop is off.
        if (queue.Count == 0)
        {
            canSpawn = false;
            return null;
        }
        var toSpawn = queue.Dequeue();

        ConfigureToSpawn(pos, rot, toSpawn);
        
        // Looping puts the object at the back of the queue, so with three instances A, B, C the
        // order repeats A, B, C, A.
        if(loop)
            queue.Enqueue(toSpawn);

        
        return toSpawn;
    }

    private static void ConfigureToSpawn(Vector2 pos, Quaternion rot, GameObject toSpawn)
    {
        toSpawn.SetActive(true);
        toSpawn.transform.position = pos;
        toSpawn.transform.rotation = rot;
    }

    private void CreatePool(GameObject obj, int queueSize)
    {
        var pool = new Queue<GameObject>();
        for (int i = 0; i < queueSize; i++)
        {
            // Deactivating the template first makes every clone start inactive.
            obj.SetActive(false);
            var spawnObj = Instantiate(obj);
            pool.Enqueue(spawnObj);
        }
        

        // Creates the dictionary if it is absent; the next line then replaces any existing pool
        // stored under the same name.
        _poolDictionary ??= new Dictionary<string, Queue<GameObject>>(){{obj.name, pool}};
        _poolDictionary[obj.name] = pool;
    }

    public void SetDomain(bool l, bool r)
    {
        domainL = l;
        domainR = r;
        
        UpdateCanSpawn();
    }

    /// <summary>
    /// Spawning is allowed only when both domain flags are true.
    /// </summary>
    private void UpdateCanSpawn() => canSpawn = domainL && domainR;

    public void UpdateCanSpawn(bool a) => canSpawn = a;

    public void ResetTimer() => _time = 0;

    private IEnumerator WaitForSpawn()
    {
        while (true)
        {
            yield return _waitUntilInterval;
            yield return _waitUntilCanSpawn;
            
            animate.Invoke(Open, Closed);
            yield return _waitForAnimationOffset;
            
            current = SpawnFromPool(gObj.name, transform.position, Quaternion.identity);
            _time = 0;
            
            animate.Invoke(Closed, Open);
        }
    }

    private IEnumerator WaitForSpawn(Func<bool> predicate, float delay)
    {
        _waitUntilAlternativePredicate = new WaitUntil(predicate);
        _waitForPredicateDelay = new WaitForSeconds(delay);
        
        while (true)
        {
            yield return _waitUntilAlternativePredicate;
            yield return _waitForPredicateDelay;
            yield return _waitUntilCanSpawn;

            animate.Invoke(Open, Closed);
            yield return _waitForAnimationOffset;
            
            current = SpawnFromPool(gObj.name, transform.position, Quaternion.identity);
            animate.Invoke(Closed, Open);
        }
    }

    private IEnumerator WaitForSpawn(Func<bool> predicate)
    {
        _waitUntilAlternativePredicate = new WaitUntil(predicate);
        while (true)
        {
            yield return _waitUntilAlternativePredicate;
            yield return _waitUntilCanSpawn;
            
            animate.Invoke(Open, Closed);
            yield return _waitForAnimationOffset;
            
            current = SpawnFromPool(gObj.name, transform.position, Quaternion.identity);
            animate.Invoke(Closed, Open);
        }
    }
}
