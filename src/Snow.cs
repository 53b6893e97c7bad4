/*
 * Keeps a snow VisualEffect above the player and drives its parameters from a blizzard intensity.
 * Each frame the effect follows the player's position and yaw, then quantity, particle speed and
 * gravity are pushed to the effect. Outside a chalet, the nearest listed chalet is searched for,
 * and when it changes, its two snow box colliders are sent to the effect as roof collision
 * matrices. The same parameter update runs from OnDrawGizmos so it also applies in the editor
 * view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;


//Classe pour faire fonctionner la neige dans l'espece de brouillard dense en montagne
public class Snow : MonoBehaviour
{

    /// <summary>
    /// Intensity spans 0 to 100; 0 disables the effect, and 50 is the switch from random drift to
    /// directed wind.
    /// </summary>
    [RangeAttribute(0f, 100f)][SerializeField] private float blizzardIntensity = 10;
    [SerializeField] private Vector2 windDirection = new Vector2(1, 1);
    [SerializeField] private List<Chalet> chalets = new List<Chalet>();
    [SerializeField] private float height = 10;
    [SerializeField] private VisualEffect snow;
    private float prevDist;
    private Chalet closest;
    private Transform player;

    void Start()
    {
        // This overwrites the serialized reference with the VisualEffect on the same object.
        snow = this.GetComponent<VisualEffect>();
        player = Camera.main.GetComponent<CameraControllerPlayer>().player.transform;
    }

    void Update()
    {
        //update la position
        this.transform.position = player.position + new Vector3(0, height, 0);
        // Only yaw is copied, so the effect stays level when the player pitches or rolls.
        this.transform.eulerAngles = new Vector3(0, player.eulerAngles.y, 0);
        UpdateSnowValues();
        // Roof boxes are not refreshed while the player is inside a chalet.
        if(GameManager.instance.inChalet == false && chalets.Count > 0)
        {
            if (SearchClosestChalet() && closest != null)
            {
                SetBoxes();
            }
        }
        
    }

    private void UpdateSnowValues()
    {
        snow.enabled = blizzardIntensity > 0;
        if (!snow.enabled)
            return;

        // Quantity is intensity times 10 minus 50, e.g. 10 gives 50 and 5 gives 0; below 5 the
        // value goes negative.
        snow.SetFloat("Quantity", blizzardIntensity * 10 - 50);

        if(blizzardIntensity < 50)
        {
            // Below 50, speeds spread symmetrically around zero, e.g. intensity 10 gives -30 to 30
            // on both axes and gravity -1.5.
            snow.SetVector2("MinRandomSpeed", new Vector2(-10 - blizzardIntensity*2, -10 - blizzardIntensity*2));
            snow.SetVector2("MaxRandomSpeed", new Vector2(10 + blizzardIntensity*2, 10 + blizzardIntensity*2));
            snow.SetFloat("Gravity", - 1 - (blizzardIntensity / 20));
        }
        else
        {
            // From 50 up, min and max are equal, so every flake gets the same wind velocity, e.g.
            // intensity 50 gives length 200 along the normalized wind direction.
            snow.SetVector2("MinRandomSpeed", windDirection.normalized * ((blizzardIntensity*2) + 100));
            snow.SetVector2("MaxRandomSpeed", windDirection.normalized * ((blizzardIntensity*2) + 100));
            snow.SetFloat("Gravity", - 3.5f);
        }


    }

    private void SetBoxes()
    {
        // The closest chalet must expose at least two snow colliders; the first two become the two
        // roof boxes.
        snow.SetMatrix4x4("ChaletToit1", CreateCollideMatrix(closest.snowColliders[0]));
        snow.SetMatrix4x4("ChaletToit2", CreateCollideMatrix(closest.snowColliders[1]));
    }

    private Matrix4x4 CreateCollideMatrix(BoxCollider boxCollider)
    {
        // Builds a world-space box: the collider centre moved into world space, its rotation, and
        // its size scaled by the lossy scale.
        return Matrix4x4.TRS(
        boxCollider.transform.TransformPoint(boxCollider.center),
        boxCollider.transform.rotation,
        Vector3.Scale(boxCollider.size, boxCollider.transform.lossyScale));
    }

    private bool SearchClosestChalet()
    {
        if (chalets.Count <= 0)
            return false;

        Chalet newClosest = chalets[0];
        // Distances are measured from this effect, which sits height units above the player, not
        // from the player.
        prevDist = Vector3.Distance(newClosest.transform.position, this.transform.position);
        foreach(Chalet c in chalets)
        {
            float dist = Vector3.Distance(c.transform.position, this.transform.position);
            // Strict comparison keeps the earlier chalet when distances tie.
            if(prevDist > dist)
            {
                newClosest = c;
                prevDist = dist;
            }
        }

        // Returning false when the nearest chalet is unchanged means roof matrices are only sent
        // on a change.
        if(newClosest == closest)
            return false;

        closest = newClosest;
        return true;
    }

    void OnDrawGizmos()
    {
        UpdateSnowValues();
    }

}
