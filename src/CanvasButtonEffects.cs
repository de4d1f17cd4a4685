/*
 * Gives a UI element tactile feedback by scaling it: 5% larger while hovered, 5% smaller while
 * pressed, and back to its starting scale on exit or disable. The starting scale is captured once
 * in Start, and every state is a multiple of it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasButtonEffects : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 originalScale;
    /// <summary>
    /// Remembered so that releasing a press can tell whether to return to the hover size.
    /// </summary>
    private bool isHovered;

    void Start()
    {
        originalScale = transform.localScale;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        transform.localScale = originalScale * 1.05f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        transform.localScale = originalScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = originalScale * 0.95f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Returns to the hover size while the pointer is still over the element, else to the base
        // size.
        transform.localScale = isHovered ? originalScale * 1.05f : originalScale;
    }

    /// <summary>
    /// Resets the scale so an element disabled while hovered or pressed does not reappear enlarged
    /// or shrunk.
    /// </summary>
    void OnDisable()
    {
        transform.localScale = originalScale;
    }
}
