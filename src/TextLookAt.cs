using TMPro;
using UnityEngine;

public class TextLookAt : MonoBehaviour
{
    /// <summary>
    /// Update yaws this object so its forward follows the flat direction from target to object. For
    /// example, an object due +X of the camera gets yaw 90. Straight above or below the target,
    /// that direction is zero and the yaw becomes 0.
    /// </summary>
    public Transform target; // Référence à la Main Camera du joueur
    private TextMeshPro m_text; // Référence au TMP-Text de l'objet
    private SpriteRenderer m_spriteRenderer; // Référence au Sprite-Render de l'objet

    // TextAndImage variables
    private Vector3 toTarget = new Vector3(0f, 0f);

    void Awake()
    {
        // Captured once. A camera tagged MainCamera must exist by Awake.
        target = GameObject.FindWithTag("MainCamera").transform;
        // The true flag finds components on inactive children too. This matters because
        // G_Interract deactivates these objects.
        m_text = GetComponentInChildren<TextMeshPro>(true);
        m_spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
    }

    void Start()
    {
    }

    // Every update, turn the object toward the target
    void Update()
    {
        // Calcul du vecteur entre l'objet et le joueur
        toTarget = transform.position - target.position;

        // Supprimer l'influence de l'axe Y pour garder une rotation uniquement sur Y
        toTarget.y = 0;

        // Affectation de l'axe Y avec une valeur égale à l'angle
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, /* axe Y */Vector3.SignedAngle(Vector3.forward, toTarget.normalized, Vector3.up), transform.eulerAngles.z); // on garde la valeur en x et z de la rotation
    }

    // Method to change the E text of the textLookAt
    public void SetText(string _text)
    {
        // Only the text changes. Visibility is controlled by G_Interract.
        m_text.text = _text;
    }

    // Method to change the image of the textLookAt
    public void SetImage(Sprite _image)
    {
        m_spriteRenderer.sprite = _image; // Changer l'image de l'objet
    }
}
