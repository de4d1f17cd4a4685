/*
 * Drives a floating score popup. Setup sets its text and colour and pops it to 1.5 times its base
 * size; Update then raises it, sways it sideways and eases it back to base size until lifeTime
 * runs out. After that it shrinks to nothing and destroys its own object. The base scale is read
 * in Awake, before Setup.
 */
using UnityEngine;
using TMPro;

public class ComboText : MonoBehaviour
{
    [Header("Настройки движения")]
    public float speedY = 1.2f;      // Скорость текста вверх
    public float lifeTime = 0.8f;    // Время показа до удаления

    private TextMeshPro textMesh;
    private Vector3 initialScale;
    private float startLifeTime;
    private float waveTimer;

    private bool isShrinking = false;
    private float shrinkTimer = 0f;

    void Awake()
    {
        textMesh = GetComponent<TextMeshPro>();
        initialScale = transform.localScale;
        startLifeTime = lifeTime;
    }

    // Настройка игрового текста
    public void Setup(string text, Color color)
    {
        if (textMesh == null) textMesh = GetComponent<TextMeshPro>();
        if (textMesh != null)
        {
            textMesh.text = text;
            textMesh.color = color;
        }

        // Выпрыгивает из ящика сразу огромным с масштаба 1.5
        transform.localScale = initialScale * 1.5f;
        // A random phase keeps popups spawned together from swaying in step.
        waveTimer = Random.Range(0f, 10f);
    }

    // Движение и пульсация
    void Update()
    {
        // Rise phase: the scale eases from 1.5 back towards 1 by closing a fixed share of the gap
        // each frame.
        if (!isShrinking)
        {
            // Поднимаем текст вверх
            transform.position += new Vector3(0, speedY * Time.deltaTime, 0);

            // Добавляем покачивание из стороны в сторону
            waveTimer += Time.deltaTime * 4f;
            float waveOffset = Mathf.Sin(waveTimer) * 0.1f;
            // The sway is scaled by deltaTime, so sideways speed peaks at 0.1 units per second.
            transform.position += new Vector3(waveOffset * Time.deltaTime, 0, 0);

            // Плавное торможение роста к изначальному масштабу 1.0
            transform.localScale = Vector3.Lerp(transform.localScale, initialScale, Time.deltaTime * 8f);

            lifeTime -= Time.deltaTime;
            // Once lifeTime reaches zero, the rise phase ends and the shrink phase takes over on
            // the next frame.
            if (lifeTime <= 0)
            {
                isShrinking = true;
            }
        }
        else
        {
            // Плавное пружинящее уменьшение масштаба в ноль
            shrinkTimer += Time.deltaTime * 6f;
            
            // Sin(t + π/2) is cos t, so the curve is (1 − t)(1 + cos t). It is 2 at t = 0 and
            // clamped to 1 until about t = 0.47, then falls to about 0.94 at 0.5 and to 0 at 1. At
            // 6 per second, the whole shrink lasts about 0.17 seconds.
            float shrinkCurve = Mathf.Sin(shrinkTimer + Mathf.PI / 2f) * (1f - shrinkTimer) + (1f - shrinkTimer);
            shrinkCurve = Mathf.Clamp01(shrinkCurve);
            
            transform.localScale = initialScale * shrinkCurve;

            // The shrinkTimer test ensures the object is removed once the curve reaches its end.
            if (transform.localScale == Vector3.zero || shrinkTimer >= 1.0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
