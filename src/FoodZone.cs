using System.Collections;
using UnityEngine;

/// <summary>
/// Holds one food item dropped into the pot: its world prefab is spawned as a child of this zone,
/// slides to the surface, then bobs there.
/// </summary>
public class FoodZone : MonoBehaviour
{
    // A ne pas rentrer manuellement, c'est géré pendant l'execution du jeu
    [Header("A ne pas rentrer en Editeur")]
    [SerializeField] private GameObject food;
    [SerializeField] public ItemData foodData;
    [SerializeField] private Coroutine spawnCoroutine;
    [SerializeField] private Coroutine floatingCoroutine;

    // Paramètres du spawn "vague" (slosh)
    private float amplitude = 1.0f;
    private float frequency = 2.0f;
    private float damping = 1.5f;

    // Paramètres du flottement doux une fois posé
    private float floatAmplitude = 0.1f;
    private float floatFrequency = 1.5f;
    private float rotAmplitude = 5f;
    private float rotSpeed = 1f;


    void Start()
    {

    }   

    void Update()
    {

    }

    public void AddFood(ItemData _food)
    {
        foodData = _food;
        food = Instantiate(foodData.WorldPrefab);
        food.transform.SetParent(transform, false);


        // FloatToSurface starts SlightFloatOnSurface when it ends, so one call here drives both
        // animations.
        spawnCoroutine = StartCoroutine(FloatToSurface());
    }
    public void ChangeFood(ItemData _food)
    {
        // Unlike AddFood, no animation is started here, and the old food's animation stops with it.
        // A null item leaves the zone empty.
        if (spawnCoroutine != null) StopCoroutine(spawnCoroutine);
        if (floatingCoroutine != null) StopCoroutine(floatingCoroutine);
        foodData = _food;
        if (food != null)
        {
            Destroy(food);
            food = null;
        }
        if(foodData != null)
        {
            food = Instantiate(foodData.WorldPrefab);
            food.transform.SetParent(transform, false);
        }
    }

    private IEnumerator FloatToSurface()
    {
        float time = 0f;
        Vector3 startPos = food.transform.position;
        float offsetY = 10f;

        // offsetY starts at 10 only to enter the loop. With amplitude 1, damping 1.5 and frequency
        // 2, |offset| first reaches 0.1 near t ≈ 0.65 s, as the cosine nears zero, so the loop
        // ends on the first descent.
        while (Mathf.Abs(offsetY) > 0.1f)
        {
            time += Time.deltaTime;
            offsetY = amplitude * Mathf.Exp(-damping * time) * Mathf.Cos(frequency * time);
            // Y is measured from the start position's height, so the surface is the pot's height.
            food.transform.position = new Vector3(startPos.x, startPos.y + offsetY, startPos.z);
            yield return null;
        }

        food.transform.position = new Vector3(startPos.x, startPos.y, startPos.z);

        floatingCoroutine = StartCoroutine(SlightFloatOnSurface());
    }

    private IEnumerator SlightFloatOnSurface()
    {
        // The base pose is captured after settling, and every offset below is relative to it.
        Vector3 basePos = food.transform.position;
        Quaternion baseRot = food.transform.rotation;

        float time = 0f;

        // Random offset pour ne pas être synchronisé entre objets
        float randomOffset = Random.Range(0f, 100f);

        // Random axis pour rotation, initialisé à un axe aléatoire
        Vector3 randomRotAxis = Random.onUnitSphere;

        // This never ends by itself. It runs until the coroutine is stopped or this component's
        // object is disabled or destroyed.
        while (true)
        {
            time += Time.deltaTime;

            // Translation verticale douce avec offset random
            float yOffset = Mathf.Sin(time * floatFrequency + randomOffset) * floatAmplitude;

            // Déplacement latéral un peu aléatoire (facultatif, ajoute du naturel)
            float xOffset = Mathf.Cos(time * 0.5f + randomOffset) * floatAmplitude * 0.5f;
            float zOffset = Mathf.Sin(time * 0.7f + randomOffset) * floatAmplitude * 0.5f;

            food.transform.position = new Vector3(
                basePos.x + xOffset,
                basePos.y + yOffset,
                basePos.z + zOffset
            );

            // Calcul de l'angle de rotation sinusoïdal
            float angle = Mathf.Sin(time * rotSpeed + randomOffset) * rotAmplitude;

            // Quaternion rotation autour de l'axe random
            Quaternion rot = baseRot * Quaternion.AngleAxis(angle, randomRotAxis);
            food.transform.rotation = rot;

            // Changer légèrement l'axe de rotation aléatoire pour plus de naturel
            if (Random.value < 0.01f) // 1% de chance chaque frame
            {
                // Lerping two unit vectors gives a shorter vector, so it is normalized to stay a
                // valid axis.
                randomRotAxis = Vector3.Lerp(randomRotAxis, Random.onUnitSphere, 0.5f).normalized;
            }

            yield return null;
        }
    }
}
