/*
 * Each physics tick, compares Albin's x position with this spawner's x and tells the pooler
 * whether spawning is allowed. If a second border is assigned, it instead reports two side tests
 * that describe a domain between the borders.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SpawnerController : MonoBehaviour
{
    public Transform albinTransform;
    public bool activeOnLeft;
    public bool isDomain;
    public Transform domainOtherBorder;
    public ObjectPooler pooler;
    
    
    private void FixedUpdate()
    {
        ConfigureCanSpawn();
    }

    private void Awake()
    {
        // Domain mode is fixed in Awake by whether the other border is assigned.
        isDomain = domainOtherBorder != null;
        albinTransform = GameObject.FindWithTag("Albin").transform;
    }

    private void ConfigureCanSpawn()
    {
        if (!isDomain)
        {
            // Example: with activeOnLeft true, spawner at x=10 and Albin at x=4, triggerState is
            // true.
            bool triggerState = activeOnLeft ?
                albinTransform.position.x < transform.position.x :
                albinTransform.position.x > transform.position.x;
                
            pooler.UpdateCanSpawn(triggerState);
        }
        else
        {
            var (domainStart, isWithin) = ConfigureDomain();
            pooler.SetDomain(domainStart, isWithin);
        }
    }

    private (bool, bool) ConfigureDomain()
    {
        var albinXPos = albinTransform.position.x;
        bool outerBorder, innerBorder;
        if (activeOnLeft)
        {
            outerBorder = albinXPos < transform.position.x;
            // Both values true places Albin between the two borders.
            innerBorder = albinXPos > domainOtherBorder.transform.position.x;
        }
        else
        {
            outerBorder = albinXPos > transform.position.x;
            innerBorder = albinXPos < domainOtherBorder.transform.position.x;
        }
        return (outerBorder, innerBorder);
    }
    
    private void OnDrawGizmos()
    {
    }
    
    private void OnDrawGizmosSelected()
    {
    }
        
}
