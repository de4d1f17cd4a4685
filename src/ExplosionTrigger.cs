using UnityEngine;

/// <summary>
/// Spawns explosion effects with sound and camera shake, for single crushed crates and for cleared
/// rows.
/// </summary>
public class ExplosionTrigger : MonoBehaviour
{
    public static ExplosionTrigger Instance;

    [Header("Префаб одиночного взрыва")]
    [Tooltip("Закинь сюда свой новый префаб для одиночного бабаха при защемлении")]
    public GameObject singleExplosionPrefab; 

    [Header("Префабы взрывов линии (Осталось 4 штуки)")]
    public GameObject leftExplosionPrefab;   
    public GameObject centerExplosionPrefab; 
    public GameObject rightExplosionPrefab;  
    
    [Tooltip("Четвертый префаб взрыва")]
    public GameObject extraPrefab1;          

    // Регистрируемся в системе при включении объекта
    void OnEnable()
    {
        // The most recently enabled instance becomes the global one.
        Instance = this;
    }

    // --- Одиночный взрыв при защемлении ящика ---
    public void SpawnSingleExplosion(Vector3 position)
    {
        if (GridManager.Instance == null) return;

        // Точка озвучки и смещения, как у остальных
        float spawnY = position.y;
        // Effects spawn half a unit closer to the camera along Z than the crate.
        float soundZ = position.z - 0.5f; 

        if (singleExplosionPrefab != null)
        {
            // Вызываем взрыв в точке смерти ящика
            Spawn(singleExplosionPrefab, position.x, spawnY, soundZ);
        }
        else
        {
            // Если ты забудешь перетащить префаб в инспектор, код возьмет центральный префаб как запасной
            if (centerExplosionPrefab != null)
            {
                Spawn(centerExplosionPrefab, position.x, spawnY, soundZ);
            }
            // The warning is logged whenever the single slot is empty, even if the centre fallback
            // spawned.
            Debug.LogWarning("ExplosionTrigger: Не забудь перетащить префаб в слот Single Explosion Prefab!");
        }

        // Единичная, но очень сочная тряска камеры
        if (CameraShaker.Instance != null)
        {
            CameraShaker.Instance.TriggerShake(shakeDuration: 0.15f, shakeMagnitude: 0.07f);
        }
    }

    // --- Мощный взрыв всей линии сетки ---
    public void SpawnExplosion(Vector3 position)
    {
        if (GridManager.Instance == null) return;

        float spawnY = position.y;
        
        // Z-координата смещена на 0.5f единицы к камере
        float soundZ = position.z - 0.5f; 

        // Высчитываем X-координаты колонок
        float cell = GridManager.Instance.cellSize;
        float startX = GridManager.Instance.startX;

        // Fixed column centres at cells 1, 4, 8 and 12: with startX 0 and cell 0.7, the centre
        // effect sits at x = 4.5 × 0.7 = 3.15.
        float leftCenterX = startX + (1 * cell) + (cell / 2);   
        float centerCenterX = startX + (4 * cell) + (cell / 2);  
        float rightCenterX = startX + (8 * cell) + (cell / 2);   
        float extra1CenterX = startX + (12 * cell) + (cell / 2); 

        // Запускаем взрывные префабы в расчетных клетках
        if (leftExplosionPrefab != null)
            Spawn(leftExplosionPrefab, leftCenterX, spawnY, soundZ);

        if (centerExplosionPrefab != null)
            Spawn(centerExplosionPrefab, centerCenterX, spawnY, soundZ);

        if (rightExplosionPrefab != null)
            Spawn(rightExplosionPrefab, rightCenterX, spawnY, soundZ);

        if (extraPrefab1 != null)
            Spawn(extraPrefab1, extra1CenterX, spawnY, soundZ);

        // Встряска всей сцены при очистке линии
        if (CameraShaker.Instance != null)
        {
            CameraShaker.Instance.TriggerShake(shakeDuration: 0.30f, shakeMagnitude: 0.15f);
        }
    }

    // Технический вспомогательный метод спавна эффекта со звуком
    private void Spawn(GameObject prefab, float x, float y, float z)
    {
        Vector3 pos = new Vector3(x, y, z);

        // 1. Сначала заводим звук
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.Instance.explosionSound, pos, 0.2f); 
        }

        // 2. Затем создаем и запускаем видеоэффект
        GameObject fxObject = Instantiate(prefab, pos, Quaternion.identity);
        ActivateParticles(fxObject);
        
        // Removed after a fixed 2 seconds, however long the particles actually last.
        Destroy(fxObject, 2.0f); 
    }

    // Перезапускает все системы частиц эффекта
    private void ActivateParticles(GameObject fxObject)
    {
        // Passing true includes inactive children, so every system in the prefab is restarted.
        ParticleSystem[] particleSystems = fxObject.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Clear(); 
            // Останавливаем и очищаем, чтобы запуск начался с чистого листа
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear); 
            ps.Play(true);
        }
    }
}
