/*
 * Runs occasional timed anomalies once the score reaches a threshold. Update counts up to
 * checkInterval and then rolls a chance; a hit picks one of two coroutines with equal odds. Chaos
 * mode lights an alarm, sounds a siren, shakes the camera and speeds up the spawner and winch;
 * blackout switches off scene lights and turns on the player's flashlight. Each restores what it
 * changed after anomalyDuration and then starts a 20-second rest, and isAnomalyRunning blocks new
 * rolls from the start of an anomaly until the rest ends.
 */
using System.Collections;
using UnityEngine;

public class ChaosAnomaly : MonoBehaviour
{
    [Header("Ссылки на компоненты сцены")]
    public GameObject redAlarmLampObject; 
    /// <summary>
    /// Kept disabled outside chaos mode and enabled only while it runs.
    /// </summary>
    public MonoBehaviour flashingLightScript; 
    public AudioSource sirenAudio; // Компонент AudioSource со звуком сирены

    [Header("Свет для Блэкаута (Аномалия 2)")]
    public GameObject blackoutLight1;
    public GameObject blackoutLight2;
    public GameObject blackoutLight3;
    public GameObject blackoutLight4;
    public GameObject blackoutLight5;
    public GameObject blackoutLight6;

    [Header("Фонарик игрока")]
    public GameObject playerFlashlight;

    [Header("Настройки таймингов аномалий")]
    public float anomalyDuration = 5.0f; 

    [Header("Настройки усложнения игры")]
    public float chaosDropInterval = 0.45f; 
    public float chaosWinchSpeed = 7f;      

    [Header("Настройки Рандома")]
    public float checkInterval = 10.0f;     
    /// <summary>
    /// Percent chance per roll: with 20, a roll of 1 to 20 out of 1 to 100 starts an anomaly.
    /// </summary>
    [Range(1, 100)] public int anomalyChance = 20; 
    public int scoreRequired = 100;         

    // --- СЛУЖЕБНЫЕ ПЕРЕМЕННЫЕ ---
    private bool isAnomalyRunning = false;
    /// <summary>
    /// Does not advance during an anomaly or its rest, because Update returns early while
    /// isAnomalyRunning is set.
    /// </summary>
    private float checkTimer = 0f;

    /// <summary>
    /// Saved at the start of chaos mode and written back when it ends.
    /// </summary>
    private float originalDropInterval;
    private float originalWinchSpeed;
    private CranesSpawner spawner;
    private WinchMovement winch;

    void Start()
    {
        if (redAlarmLampObject != null) redAlarmLampObject.SetActive(false);
        if (flashingLightScript != null) flashingLightScript.enabled = false;
        if (playerFlashlight != null) playerFlashlight.SetActive(false); 
        
        // --- ОСТАНОВИЛИ ЗВУК ПРИ СТАРТЕ ---
        if (sirenAudio != null) sirenAudio.Stop(); 

        // Either may be absent; each use is null-checked, and chaos mode then skips the matching
        // speed change.
        spawner = FindAnyObjectByType<CranesSpawner>();
        winch = FindAnyObjectByType<WinchMovement>();
    }

    void Update()
    {
        if (isAnomalyRunning) return; 

        checkTimer += Time.deltaTime;

        if (checkTimer >= checkInterval)
        {
            checkTimer = 0f;
            TryRollAnomaly();
        }
    }

    private void TryRollAnomaly()
    {
        if (ScoreManager.Instance == null) return;
        
        // Below the required score no roll happens, but the timer has already been reset, so the
        // next check waits a full interval.
        if (ScoreManager.Instance.GetCurrentScore() < scoreRequired) return;

        if (Random.Range(1, 101) <= anomalyChance)
        {
            // The integer overload excludes the upper bound, so this gives 1 or 2, each about half
            // the time.
            int pickRandomAnomaly = Random.Range(1, 3);

            if (pickRandomAnomaly == 1)
            {
                StartCoroutine(ChaosRoutine());
            }
            else
            {
                StartCoroutine(BlackoutRoutine());
            }
        }
    }

    [ContextMenu("==== ТЕСТ: ЗАПУСТИТЬ ХАОС ====")]
    public void TEST_ForceChaos()
    {
        // Editor context-menu hooks that start an anomaly directly, skipping the score and chance
        // checks; they act only in play mode and only when no anomaly is running.
        if (Application.isPlaying && !isAnomalyRunning)
            StartCoroutine(ChaosRoutine());
    }

    [ContextMenu("==== ТЕСТ: ЗАПУСТИТЬ БЛЭКАУТ ====")]
    public void TEST_ForceBlackout()
    {
        if (Application.isPlaying && !isAnomalyRunning)
            StartCoroutine(BlackoutRoutine());
    }

    private IEnumerator ChaosRoutine()
    {
        // StartCoroutine runs the routine synchronously up to its first yield, so the flag is set
        // before TryRollAnomaly returns.
        isAnomalyRunning = true;
        Debug.Log("⚠️ АНОМАЛИЯ: РЕЖИМ ХАОСА АКТИВИРОВАН!");

        if (redAlarmLampObject != null) redAlarmLampObject.SetActive(true);
        if (flashingLightScript != null) flashingLightScript.enabled = true;

        // --- ВКЛЮЧИЛИ СИРЕНУ ---
        if (sirenAudio != null) sirenAudio.Play();

        if (CameraShaker.Instance != null)
        {
            CameraShaker.Instance.TriggerShake(anomalyDuration, 0.12f);
        }

        if (spawner != null)
        {
            // Saved before overriding so EndChaos can restore the previous value; at the default
            // values the drop interval goes from 2.0 to 0.45 seconds.
            originalDropInterval = spawner.timeBetweenDrops;
            spawner.timeBetweenDrops = chaosDropInterval;
        }

        if (winch != null)
        {
            originalWinchSpeed = winch.speed;
            winch.speed = chaosWinchSpeed;
        }

        yield return new WaitForSeconds(anomalyDuration); 

        EndChaos();
    }

    private void EndChaos()
    {
        Debug.Log("✅ Режим Хаоса завершен.");
        
        if (redAlarmLampObject != null) redAlarmLampObject.SetActive(false);
        if (flashingLightScript != null) flashingLightScript.enabled = false;

        // --- ВЫКЛЮЧИЛИ СИРЕНУ ---
        if (sirenAudio != null) sirenAudio.Stop(); 

        if (spawner != null) spawner.timeBetweenDrops = originalDropInterval;
        if (winch != null) winch.speed = originalWinchSpeed;

        // The rest keeps isAnomalyRunning true for 20 more seconds. At the defaults, the next roll
        // comes no sooner than 35 seconds after an anomaly starts (5 + 20 + 10).
        StartCoroutine(RestRoutine()); 
    }

    private IEnumerator BlackoutRoutine()
    {
        isAnomalyRunning = true;
        Debug.Log("🌑 АНОМАЛИЯ: БЛЭКАУТ АКТИВИРОВАН!");

        // Passing false switches the listed lights off; unassigned slots are skipped.
        ToggleBlackoutLights(false);

        if (playerFlashlight != null) playerFlashlight.SetActive(true);

        yield return new WaitForSeconds(anomalyDuration); 

        EndBlackout();
    }

    private void EndBlackout()
    {
        Debug.Log("✅ Блэкаут завершен. Свет возвращается.");

        ToggleBlackoutLights(true);

        if (playerFlashlight != null) playerFlashlight.SetActive(false);

        StartCoroutine(RestRoutine()); 
    }

    private void ToggleBlackoutLights(bool state)
    {
        if (blackoutLight1 != null) blackoutLight1.SetActive(state);
        if (blackoutLight2 != null) blackoutLight2.SetActive(state);
        if (blackoutLight3 != null) blackoutLight3.SetActive(state);
        if (blackoutLight4 != null) blackoutLight4.SetActive(state);
        if (blackoutLight5 != null) blackoutLight5.SetActive(state);
        if (blackoutLight6 != null) blackoutLight6.SetActive(state);
    }

    private IEnumerator RestRoutine()
    {
        // Resetting checkTimer after the rest makes the next roll wait a full checkInterval.
        yield return new WaitForSeconds(20.0f);
        isAnomalyRunning = false;
        checkTimer = 0f; 
        Debug.Log("⏳ Склад отдохнул, система готова к новым проверкам.");
    }
}
