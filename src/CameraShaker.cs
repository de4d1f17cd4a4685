using UnityEngine;

/// <summary>
/// Shakes the camera's local position for a while, then puts it back where it was.
/// </summary>
public class CameraShaker : MonoBehaviour
{
    public static CameraShaker Instance;

    private Vector3 originalPosition;
    private float shakeTimeLeft = 0f;
    private float currentMagnitude = 0f;

    void Awake()
    {
        Instance = this;
        originalPosition = transform.localPosition;
    }

    // Overlapping shakes keep the longer time and the stronger magnitude.
    public void TriggerShake(float shakeDuration, float shakeMagnitude)
    {
        shakeTimeLeft = Mathf.Max(shakeTimeLeft, shakeDuration);
        currentMagnitude = Mathf.Max(currentMagnitude, shakeMagnitude);
    }

    void Update()
    {
        if (shakeTimeLeft <= 0f) return;

        // Случайное смещение камеры в пределах силы тряски
        transform.localPosition = originalPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * currentMagnitude;
        shakeTimeLeft -= Time.deltaTime;

        if (shakeTimeLeft <= 0f)
        {
            // Возвращаем камеру на место
            transform.localPosition = originalPosition;
            currentMagnitude = 0f;
        }
    }
}
