using UnityEngine;

/// <summary>
/// Spins the object about its local Y axis and can pulse the Light intensity.
/// </summary>
public class FlashingLight : MonoBehaviour
{
    [Header("Настройки вращения")]
    public float rotationSpeed = 250f;

    [Header("Настройки мигания (опционально)")]
    public bool useBlinking = false;
    public float blinkSpeed = 5f;
    private Light lightSource;
    private float baseIntensity;

    void Start()
    {
        // Пытаемся получить компонент света на этом же объекте
        lightSource = GetComponent<Light>();
        if (lightSource != null)
        {
            // The inspector intensity is kept as the peak, so pulsing never exceeds it.
            baseIntensity = lightSource.intensity;
        }
    }

    void Update()
    {
        // 1. Плавное вращение мигалки вокруг своей оси (вокруг локальной оси Y)
        transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime);

        // 2. Эмуляция стробоскопа (если включена галочка useBlinking)
        if (useBlinking && lightSource != null)
        {
            // Яркость плавно изменяется по синусоиде от 0% до 100%
            lightSource.intensity = baseIntensity * (Mathf.Sin(Time.time * blinkSpeed) * 0.5f + 0.5f);
        }
    }
}
