/*
 * Catches an entity that enters the trap's trigger if the entity's size does not exceed
 * acceptableSize. The capture coroutine pins the entity at the trap, waits trapDelay seconds, then
 * destroys the entity and, one frame later, the trap.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Trap : MonoBehaviour
{
    public EntitySize acceptableSize;
    public float trapDelay;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        EntityInWorld entity = other.GetComponent<EntityInWorld>();
        if (entity == null)
            return;

        if (entity.getData().size > acceptableSize)
            return;

        StartCoroutine(Capture(entity));
    }

    IEnumerator Capture(EntityInWorld entity)
    {
        // An agent is stopped, cleared of its path and warped so navigation does not pull it away.
        // An entity without an agent is moved by setting its position directly.
        NavMeshAgent agent = entity.GetComponent<NavMeshAgent>();
        if (agent != null)
        {
            agent.isStopped = true;
            agent.ResetPath();
            agent.Warp(transform.position);
        }
        else
        {
            entity.transform.position = transform.position;
        }

        yield return new WaitForSeconds(trapDelay);

        entity.DestroyEntity();

        // Waiting one frame means the trap is destroyed only after the entity's destruction has
        // been requested.
        yield return null;
        Destroy(gameObject);
    }
}
