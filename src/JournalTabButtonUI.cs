/*
 * Slides a journal tab up by hoverOffset while the pointer is over it or while it is selected, and
 * eases it back down otherwise. Pointer events only set two flags, and Update reads them each
 * frame to move the tab.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JournalTabButtonUI
    : MonoBehaviour,
      IPointerEnterHandler,
      IPointerExitHandler,
      IPointerClickHandler
{
    [SerializeField] private float hoverOffset = 20f;
    [SerializeField] private float speed = 10f;

    private Vector3 basePosition;
    private bool isHovered;
    private bool isSelected;

    private void Start()
    {
        basePosition = transform.localPosition;
    }

    private void Update()
    {
        Vector3 targetPosition =
            basePosition;

        if (isHovered || isSelected)
        {
            targetPosition =
                basePosition + Vector3.up * hoverOffset;
        }

        // Lerp clamps its factor to 1, so a frame where deltaTime times speed exceeds 1 snaps
        // straight to the target. At speed 10 and 60 fps, each frame covers about a sixth of the
        // remaining gap.
        transform.localPosition =
            Vector3.Lerp(
                transform.localPosition,
                targetPosition,
                Time.deltaTime * speed);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Select();
    }

    public void Select()
    {
        isSelected = true;
    }

    public void Deselect()
    {
        isSelected = false;
    }
}
