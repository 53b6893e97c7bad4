using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NouveauBiome", menuName = "PCG/Biome Config")]
public class DonneesGeneration : ScriptableObject
{
    /// <summary>
    /// OnValidate runs in the editor when the asset is loaded or its inspector values change. Each
    /// change notifies every subscriber.
    /// </summary>
    public System.Action onSettingsChanged; // C'est une "pile" d'actions vide pour l'instant
    private void OnValidate()
    {    // ?. appelle l'event seulement si non null    => il s'appelle dans l'editeur
        onSettingsChanged?.Invoke();
    }
    public List<RegleGroupe> groupes = new List<RegleGroupe>();

    // scriptableobject contient groupes le contient rulegroupe qui contient rulegobjet pour générer

    [System.Serializable]
    public class RegleGroupe
    {
        public RegleObjet objetRacine;
        public string nomDuGroupe = "Groupe";
        /// <summary>
        /// Range only limits inspector editing. Code can still assign values outside 1..1000.
        /// </summary>
        [Range(1, 1000)] public int nombreDeTentatives = 20;
        public float distanceMinEntreParents = 2f;
    }

    // Le Sous-Objet (L'enfant)
    [System.Serializable]
    public class RegleObjet
    {
        public GameObject prefab;
        public string nom = "Objet";
        [Range(0f, 1f)] public float probabilite = 1f;

        /// <summary>
        /// Each Min/Max pair is two independent fields, and nothing here keeps Min at or below Max.
        /// </summary>
        public float echelleMin = 0.8f, echelleMax = 1.2f;
        public bool rotationYAleatoire = true;
        [Range(0f, 1f)] public float alignementPenteMin = 0.2f, alignementPenteMax = 0.8f;

        /// <summary>
        /// Slope limits are in degrees, between 0 and 90.
        /// </summary>
        [Range(0f, 90f)] public float anglePenteMax = 45f;
        [Range(0f, 90f)] public float anglePenteMin;
        public float distanceMinEntreEnfants = 0.3f;

        /// <summary>
        /// Children reuse RegleObjet, so a rule tree can nest to any depth.
        /// </summary>
        public List<RegleObjet> sousObjets = new List<RegleObjet>();
        public int minQuantite = 1, maxQuantite = 3;
        public float distanceMinAuParent = 1f, distanceMaxAuParent = 3f;

        // Variables verticales
        public float offsetVerticalMin, offsetVerticalMax;
    }
}
