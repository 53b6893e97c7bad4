/*
 * Marks an area, taken from this object's collider, that the player must stand in to interact.
 */
using UnityEngine;

public class InterractZone : MonoBehaviour
{
    [Header("A ne pas rentrer en Editeur")]
    [SerializeField]private Collider zone;
    void Awake()
    {
        // The collider becomes a trigger, so the zone does not block movement.
        zone = GetComponent<Collider>();
        zone.isTrigger = true;
    }

    // Method to check if the player is in the zone

    public bool IsAgentIn(Vector3 _pos)
    {
        if (zone != null)
        {
            if (zone.bounds.Contains(_pos))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        // Without a collider, the zone accepts every position.
        return true;
    }
}
