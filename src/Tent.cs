/*
 * Saves each tent's position and rotation into GlobalSave.tents.
 */
using UnityEngine;

public class Tent : SaveObject, ISerializable
{
    // Pour la sauvegarde
    public virtual bool Serialize(GlobalSave save)
    {
        TentSave s = new TentSave();
        s.position = transform.position;
        s.rotation = transform.rotation;

        save.tents.Add(s);

        return true;
    }
    public virtual bool Deserialize(GlobalSave save)
    {
        // On load, the tent that exists in the scene destroys itself.
        Destroy(this.gameObject);
        return true;
    }
}
