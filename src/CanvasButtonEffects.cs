using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scales a UI element by 5% on hover and shrinks it by 5% while pressed.
/// </summary>
public class CanvasButtonEffects : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 originalScale;

    void Start()
    {
        // Base scale recorded once; every state scales from it, so effects never stack.
        originalScale = transform.localScale;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.localScale = originalScale * 1.05f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = originalScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = originalScale * 0.95f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Returns to the hover size, since the pointer is usually still over the element on
        // release.
        transform.localScale = originalScale * 1.05f;
    }

    void OnDisable()
    {
        // Resets the scale so a button hidden while hovered does not reappear enlarged.
        transform.localScale = originalScale;
    }
}
