/*
 * Drives a fired arrow's rigidbody. The arrow removes itself once its world height is 100 or
 * lower, or once it outlives its lifetime. It embeds itself in the first solid surface it hits. A
 * trigger contact while it is still moving destroys an EntityInWorld and queues a Hunter thought.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    private float lifeTime = 100;
    private float currentLife;
    private bool stuck = false;

    private DialogueQueue dialogueQueue;
    public ConditionalDialogue thoughtsDialogue;

    void Start()
    {
        dialogueQueue = FindFirstObjectByType<DialogueQueue>();

        // Continuous dynamic detection keeps a fast arrow from passing through thin colliders
        // between physics steps.
        Rigidbody rb = GetComponent<Rigidbody>();
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
    }

    void Update()
    {
        // Both limits are checked before the age increment, so an unlanded arrow is removed on the
        // frame after currentLife passes 100 seconds.
        if (transform.position.y <= 100 || currentLife > lifeTime)
        {
            Destroy(gameObject);
        }

        currentLife += Time.deltaTime;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Once stuck, later contacts are ignored so the arrow stays where it landed.
        if(stuck)
        {
            return;
        }
        if (collision.gameObject.GetComponent<Bow>())
        {
            return;
        }

        GameObject toCheck = collision.gameObject;

        // The player, bows, other arrows and entities never pin the arrow; entity hits are left to
        // OnTriggerEnter.
        if (toCheck.GetComponent<PlayerController>() || toCheck.GetComponent<Bow>() || toCheck.GetComponent<Arrow>() || toCheck.GetComponent<EntityInWorld>())
        {
            return;
        }

        stuck = true;

        Rigidbody rb = GetComponent<Rigidbody>();

        ContactPoint contact = collision.contacts[0];

        // The arrow is backed 0.05 units along its own forward from the contact point, then turned
        // to face into the surface along the reversed normal.
        transform.position = contact.point - transform.forward * 0.05f;

        transform.forward = -contact.normal;

        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        // Kinematic with collisions off, the arrow stays frozen and follows the hit object through
        // the parenting below.
        rb.isKinematic = true;
        rb.detectCollisions = false;

        transform.SetParent(toCheck.transform);
    }

    void OnTriggerEnter(Collider other)
    {
        // OnCollisionEnter zeroes the velocity, so an embedded arrow cannot kill entities.
        if (GetComponent<Rigidbody>().linearVelocity != Vector3.zero)
        {
            if (other.gameObject.GetComponent<EntityInWorld>())
            {
                other.gameObject.GetComponent<EntityInWorld>().DestroyEntity();
                Destroy(gameObject);
                dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Hunter, 1);
            }
        }
    }
}
