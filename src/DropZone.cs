/*
 * Marks a trigger area where dragged inventory items can be dropped. DragItem reads its hover
 * colour and zone type when an item is released over it. isInside follows whether a DragItem
 * collider is overlapping the trigger. In the editor, the zone's BoxCollider is drawn as a
 * translucent cube with an opaque outline.
 */
using UnityEngine;

public class DropZone : MonoBehaviour
{
    [Header("Hover color for this zone")]
    public Color hoverColor = Color.green;
    public DropZoneType zoneType;

    public bool isInside = false;

    private void OnTriggerEnter(Collider other)
    {
        if(other.GetComponent<DragItem>())
        {
            // One flag is shared by every DragItem, so any item that exits sets it to false.
            isInside = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if(other.GetComponent<DragItem>())
        {
            isInside = false;
        }
    }

    //Visual Debug
    private void OnDrawGizmos()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if(box == null)
        {
            return;
        }
        if(zoneType == DropZoneType.Outside)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 0.3f);
        }
        else
        {
            Gizmos.color = new Color(1f, 1f, 1f, 0.3f);
        }

        //Place la box au position de l'item dans le monde local
        Gizmos.matrix = transform.localToWorldMatrix;
        //dessine le cube
        Gizmos.DrawCube(box.center, box.size);

        //Rajouter des lignes autour
        Gizmos.color = new Color(Gizmos.color.r,Gizmos.color.g,Gizmos.color.b,1f);

        // Reuses the fill colour at full alpha so the edges stand out against the 0.3-alpha fill.
        Gizmos.DrawWireCube(box.center, box.size);
    }
}
