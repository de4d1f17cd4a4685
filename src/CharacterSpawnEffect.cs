/*
 * Grows the object from zero to its scene scale over spawnDuration with eased motion, then
 * disables itself. It can also spawn a particle prefab once at the object's position.
 */
using UnityEngine;

public class CharacterSpawnEffect : MonoBehaviour
{
    [Header("Настройки появления")]
    [Tooltip("Время, за которое персонаж вырастет до нормального размера")]
    public float spawnDuration = 1f; 

    [Header("Эффекты частиц (Опционально)")]
    [Tooltip("Сюда можно перетащить префаб пыли или вспышки из ParticlePack")]
    public GameObject spawnParticlesPrefab; 

    private Vector3 targetScale;
    private float timer = 0f;
    private bool isSpawning = true;

    void Start()
    {
        // The scale at start becomes the target, so the object must be placed at its final size in
        // the scene.
        targetScale = transform.localScale;
        transform.localScale = Vector3.zero;

        if (spawnParticlesPrefab != null)
        {
            Instantiate(spawnParticlesPrefab, transform.position, Quaternion.identity);
        }
    }

    void Update()
    {
        if (!isSpawning) return;

        timer += Time.deltaTime;
        
        // A zero duration gives infinity for a positive timer, which clamps to 1, so growth
        // finishes on the first frame.
        float progress = Mathf.Clamp01(timer / spawnDuration);
        
        // SmoothStep eases as 3t² − 2t³: at a quarter of the duration the scale factor is 0.15625,
        // and at half it is 0.5.
        float smoothProgress = Mathf.SmoothStep(0f, 1f, progress);
        transform.localScale = Vector3.Lerp(Vector3.zero, targetScale, smoothProgress);

        if (progress >= 1f)
        {
            isSpawning = false;
            // Disabling the component stops further Update calls once growth is done.
            this.enabled = false; 
        }
    }
}
