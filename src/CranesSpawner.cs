/*
 * Drops boxes endlessly: after a one-second delay it instantiates a random template at the crane
 * hook every timeBetweenDrops seconds, aligned to the grid's depth and made kinematic. Start also
 * asks the music player to begin gameplay music. With no templates set, it logs an error and skips
 * the drop loop.
 */
using System.Collections;
using UnityEngine;

public class CranesSpawner : MonoBehaviour
{
    [Header("Ссылки")]
    [Tooltip("Закинь сюда свои уникальные префабы или ящики со сцены")]
    public GameObject[] boxTemplates; 
    
    [Tooltip("Твой пустой объект SpawnPoint под лебёдкой крана")]
    public Transform craneHook; 

    [Header("Тайминги")]
    [Tooltip("Через сколько секунд кран будет сбрасывать следующий ящик")]
    public float timeBetweenDrops = 2.0f;

    void Start()
    {
        if (boxTemplates != null && boxTemplates.Length > 0)
        {
            StartCoroutine(InfiniteSpawnRoutine());
        }
        else
        {
            Debug.LogError("Кран: Список Box Templates пуст! Пожалуйста, перетащи туда префабы ящиков в инспекторе.");
        }

        // Запускаем геймплейную музыку при старте игры
        if (GameMusicPlayer.Instance != null)
        {
            GameMusicPlayer.Instance.PlayGameplayMusic();
        }
    }

    IEnumerator InfiniteSpawnRoutine()
    {
        // Даем игре секундочку на полную отрисовку лебедки
        yield return new WaitForSeconds(1.0f);

        while (true)
        {
            // When the hook or grid manager is missing, nothing spawns on that pass, but the loop
            // keeps waiting and retrying.
            if (craneHook != null && GridManager.Instance != null)
            {
                // Берем рандомный префаб из массива
                int randomIndex = Random.Range(0, boxTemplates.Length);
                // The integer overload excludes the upper bound, so every index from 0 to Length −
                // 1 can be picked.
                GameObject prefabToSpawn = boxTemplates[randomIndex];

                // An empty slot still uses up a full drop interval.
                if (prefabToSpawn != null)
                {
                    // --- Рождаем ящик строго на линии сетки ---
                    // Координата X берется под лебедкой, а координата Z жестко берется от центра сетки
                    Vector3 spawnPos = new Vector3(craneHook.position.x, craneHook.position.y, GridManager.Instance.transform.position.z);
                    
                    GameObject newBox = Instantiate(prefabToSpawn, spawnPos, Quaternion.identity);
                    // Templates may be inactive scene objects, and Instantiate copies that
                    // inactive state, so the copy is switched on.
                    newBox.SetActive(true); 

                    Rigidbody rb = newBox.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        // Kinematic, so the physics engine does not move the box under gravity or
                        // collisions after it spawns.
                        rb.isKinematic = true; 
                    }
                }
            }
            // timeBetweenDrops is read on each pass, so changes made while running, such as by
            // chaos mode, apply from the next wait.
            yield return new WaitForSeconds(timeBetweenDrops);
        }
    }
}
