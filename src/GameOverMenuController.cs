/*
 * Runs a UI Toolkit game-over screen with a settings panel for language, music volume and SFX
 * volume. Awake finds the elements by name, fills the settings from LocalizationManager and the
 * AudioMixer, then subscribes the handlers that OnDestroy later removes; Start hides both panels.
 * SetupGameOver, called from outside with the final score, deactivates other UI documents and
 * shows the panel. It also plays a stinger scaled by the SFX slider, starts the game-over music
 * and writes the localized texts. The sliders span -40 to 0, and a value at or below -39 is sent
 * to the mixer as -80.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Audio; 

public class GameOverMenuController : MonoBehaviour
{
    [Header("Звук поражения (SFX)")]
    [Tooltip("Закинь сюда короткий звук проигрыша (вспышка ошибки, сигнал критической поломки и т.д.)")]
    public AudioClip gameOverStingerSFX;
    
    [Tooltip("Индивидуальная громкость звука проигрыша (например, 0.2f — это 20%)")]
    [Range(0f, 1f)] 
    public float gameOverStingerVolume = 0.2f;
    
    public AudioMixer mainMixer;

    private Label scoreLabel;
    private Button playAgainButton;
    private Button exitButton;
    private Button settingsButton;
    
    private VisualElement settingsPanel;
    private Button backButton;
    private VisualElement gameOverPanel; 

    private DropdownField languageDropdown;
    private Slider musicSlider;
    private Slider sfxSlider;

    private VisualElement rootVisualElement;
    /// <summary>
    /// Score kept so TranslateGameOverScreen can rebuild the score text after a language change.
    /// </summary>
    private int savedFinalScore;

    void Awake()
    {
        // 1. Берем главный документ UI из текущей сцены
        UIDocument uiDoc = GetComponent<UIDocument>();
        // With no UIDocument all UI fields stay null, and the null checks below skip the UI work.
        if (uiDoc == null) return;

        rootVisualElement = uiDoc.rootVisualElement;
        
        // 2. ИЩЕМ ПАНЕЛЬ GAME OVER
        gameOverPanel = rootVisualElement.Q<VisualElement>("game-over-panel");
        // The score label is looked up only inside the game-over panel, so it stays null if that
        // panel is missing.
        scoreLabel = gameOverPanel?.Q<Label>("score-text");
        
        playAgainButton = rootVisualElement.Q<Button>("play-again");
        settingsButton = rootVisualElement.Q<Button>("settings-button");
        exitButton = rootVisualElement.Q<Button>("exit");

        settingsPanel = rootVisualElement.Q<VisualElement>("settings-panel");
        backButton = rootVisualElement.Q<Button>("back-button");
        
        languageDropdown = rootVisualElement.Q<DropdownField>("language-dropdown");
        musicSlider = rootVisualElement.Q<Slider>("MusicSlider");
        sfxSlider = rootVisualElement.Q<Slider>("SFXSlider");

        // 3. Настраиваем громкости и списки при старте
        InitSettingsValues();

        // 4. Привязываем кнопки
        if (playAgainButton != null) playAgainButton.clicked += OnPlayAgainClicked;
        if (exitButton != null) exitButton.clicked += OnExitClicked;
        if (settingsButton != null) settingsButton.clicked += OnSettingsClicked;
        if (backButton != null) backButton.clicked += OnBackClicked;
        
        if (languageDropdown != null) languageDropdown.RegisterValueChangedCallback(OnLanguageChanged);
        if (musicSlider != null) musicSlider.RegisterValueChangedCallback(OnMusicVolumeChanged);
        if (sfxSlider != null) sfxSlider.RegisterValueChangedCallback(OnSFXVolumeChanged);
    }

    /// <summary>
    /// Sets the dropdown and slider values before Awake registers their callbacks, so these first
    /// assignments do not run the handlers and write nothing back to the mixer or
    /// LocalizationManager.
    /// </summary>
    private void InitSettingsValues()
    {
        if (languageDropdown != null)
        {
            languageDropdown.choices = new List<string> { "English", "Russian" };
            // Any language other than English selects Russian, and so does a missing
            // LocalizationManager.
            languageDropdown.value = (LocalizationManager.Instance != null && LocalizationManager.Instance.currentLanguage == LocalizationManager.Language.English) ? "English" : "Russian";
        }

        if (musicSlider != null)
        {
            musicSlider.lowValue = -40f;
            musicSlider.highValue = 0f;
            // Each slider starts at the mixer's current parameter value; with no mixer or an
            // unreadable parameter it starts at 0, the top of the range.
            if (mainMixer != null && mainMixer.GetFloat("MusicVol", out float savedMusicVol))
            {
                musicSlider.value = savedMusicVol;
            }
            else
            {
                musicSlider.value = 0f;
            }
        }

        if (sfxSlider != null)
        {
            sfxSlider.lowValue = -40f;
            sfxSlider.highValue = 0f;
            if (mainMixer != null && mainMixer.GetFloat("SFXVol", out float savedSfxVol))
            {
                sfxSlider.value = savedSfxVol;
            }
            else
            {
                sfxSlider.value = 0f;
            }
        }
    }

    /// <summary>
    /// Both panels start hidden so the level shows its normal UI until SetupGameOver runs.
    /// </summary>
    void Start()
    {
        // ПО ДЕФОЛТУ: чтобы при запуске уровня игроку показывалось обычное UI (счет и полоски)
        if (gameOverPanel != null) gameOverPanel.style.display = DisplayStyle.None;
        if (settingsPanel != null) settingsPanel.style.display = DisplayStyle.None;
    }

    // ======================== ВЫЗОВ ИЗ ПОЛЯ ========================
    public void SetupGameOver(int finalScore)
    {
        savedFinalScore = finalScore;

        // 1. ОТКЛЮЧАЕМ ВСЕ ДОКУМЕНТЫ UI на сцене (кроме этого и документа с SceneFader)
        UIDocument[] allDocuments = Object.FindObjectsByType<UIDocument>(FindObjectsSortMode.None);
        foreach (var doc in allDocuments)
        {
            if (doc.gameObject != this.gameObject && doc.GetComponent<SceneFader>() == null)
            {
                doc.gameObject.SetActive(false);
            }
        }

        // 2. Прячем панель настроек и включаем панель GAME OVER
        if (settingsPanel != null) settingsPanel.style.display = DisplayStyle.None;
        if (gameOverPanel != null) gameOverPanel.style.display = DisplayStyle.Flex;
        
        // Shows the buttons and score label again in case the settings panel had hidden them.
        ToggleMainButtons(DisplayStyle.Flex);

        // These slider writes come after the callbacks are registered, so they may run the change
        // handlers, which send the value back to the mixer; the locals only receive the out
        // values.
        float musicVol = 0f;
        float sfxVol = 0f;

        // Подтягиваем текущие значения из микшера для музыки и SFX
        if (musicSlider != null && mainMixer != null && mainMixer.GetFloat("MusicVol", out musicVol))
        {
            musicSlider.value = musicVol;
        }
        if (sfxSlider != null && mainMixer != null && mainMixer.GetFloat("SFXVol", out sfxVol))
        {
            sfxSlider.value = sfxVol;
        }

        // Индивидуальная громкость звука проигрыша через gameOverStingerVolume
        if (gameOverStingerSFX != null)
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.clip = gameOverStingerSFX;
                
                if (sfxSlider != null)
                {
                    // Example: an SFX slider at -10 gives InverseLerp 0.75, and with the default
                    // stinger volume of 0.2 the source plays at 0.15; at -39 or lower it is
                    // silent, matching the mixer mute used by the handlers.
                    if (sfxSlider.value <= -39f)
                    {
                        audioSource.volume = 0f;
                    }
                    else
                    {
                        // Рассчитываем базовую громкость от SFX слайдера и умножаем на gameOverStingerVolume
                        float targetVolPercent = Mathf.InverseLerp(-40f, 0f, sfxSlider.value);
                        audioSource.volume = targetVolPercent * gameOverStingerVolume; 
                    }
                }
                else
                {
                    // Without an SFX slider the stinger plays at gameOverStingerVolume alone.
                    audioSource.volume = gameOverStingerVolume;
                }
                
                audioSource.Play();
            }
        }

        // 3. ИЩЕМ МУЗЫКАЛЬНЫЙ ПЛЕЕР (Instance -> FindAny) И ЗАПУСКАЕМ МУЗЫКУ ПОРАЖЕНИЯ
        GameMusicPlayer player = GameMusicPlayer.Instance; 
        // Falls back to a scene search when the singleton reference is not set.
        if (player == null) player = Object.FindAnyObjectByType<GameMusicPlayer>();

        if (player != null)
        {
            player.PlayGameOverMusic();
        }
        else
        {
            Debug.LogWarning("[Audio] Не удалось найти GameMusicPlayer ни на одной сцене!");
        }

        if (scoreLabel != null)
        {
            // TranslateGameOverScreen replaces this fixed text when a LocalizationManager is
            // found.
            scoreLabel.text = "Ваш счет: " + savedFinalScore.ToString();
        }
        TranslateGameOverScreen();
    }

    private void OnMusicVolumeChanged(ChangeEvent<float> evt)
    {
        if (mainMixer != null)
        {
            // Example: slider -39.5 sends -80, while -20 is sent unchanged.
            float mixerValue = (evt.newValue <= -39f) ? -80f : evt.newValue;
            mainMixer.SetFloat("MusicVol", mixerValue);
        }
    }

    private void OnSFXVolumeChanged(ChangeEvent<float> evt)
    {
        if (mainMixer != null)
        {
            float mixerValue = (evt.newValue <= -39f) ? -80f : evt.newValue;
            mainMixer.SetFloat("SFXVol", mixerValue);
        }
    }

    private void OnLanguageChanged(ChangeEvent<string> evt)
    {
        string selectedOption = evt.newValue;
        // Ignores the placeholder captions and an empty value, leaving the language unchanged.
        if (selectedOption == "Language" || selectedOption == "Язык" || string.IsNullOrEmpty(selectedOption)) return;

        Debug.Log("Выбран язык в меню GameOver: " + selectedOption);

        LocalizationManager locManager = LocalizationManager.Instance;
        if (locManager == null) locManager = Object.FindAnyObjectByType<LocalizationManager>();

        if (locManager != null)
        {
            locManager.SetLanguage(selectedOption); 
            TranslateGameOverScreen();

            // Also updates the in-game score prefix from the game_score key.
            if (ScoreManager.Instance != null)
            {
                ScoreManager.Instance.ChangeLanguagePrefix(locManager.GetText("game_score"));
            }
        }
    }

    private void TranslateGameOverScreen()
    {
        LocalizationManager locManager = LocalizationManager.Instance;
        if (locManager == null)
        {
            locManager = Object.FindAnyObjectByType<LocalizationManager>();
        }

        if (locManager == null || rootVisualElement == null) 
        {
            return;
        }

        Label gameOverLabel = rootVisualElement.Q<Label>("gameover"); // Ищем по названию елемента label в GameOverScreen.uxml
        if (gameOverLabel != null) gameOverLabel.text = locManager.GetText("game_over_title");

        if (scoreLabel != null)
        {
            string prefix = locManager.GetText("game_score_prefix");
            // Falls back to the fixed text when the lookup returns null or empty.
            if (string.IsNullOrEmpty(prefix)) prefix = "Ваш счет: ";
            scoreLabel.text = prefix + savedFinalScore.ToString();
        }

        if (playAgainButton != null) playAgainButton.text = locManager.GetText("game_restart");
        if (settingsButton != null) settingsButton.text = locManager.GetText("menu_settings");
        if (exitButton != null) exitButton.text = locManager.GetText("menu_exit");
        
        if (backButton != null) backButton.text = locManager.GetText("menu_back");
        if (musicSlider != null) musicSlider.label = locManager.GetText("menu_volume_music");
        if (sfxSlider != null) sfxSlider.label = locManager.GetText("menu_volume_sfx");
        if (languageDropdown != null) languageDropdown.label = locManager.GetText("menu_language");
        
        // The sound toggle is searched only within the settings panel and is only relabelled; no
        // handler is attached to it here.
        var soundToggle = settingsPanel?.Q<Toggle>("sound-toggle");
        if (soundToggle != null) soundToggle.label = locManager.GetText("menu_sound_short");
    }

    // ======================== ОБРАБОТЧИКИ КНОПОК ПАНЕЛИ ========================

    private void OnSettingsClicked()
    {
        if (settingsPanel != null) settingsPanel.style.display = DisplayStyle.Flex;
        ToggleMainButtons(DisplayStyle.None);
    }

    private void OnBackClicked()
    {
        if (settingsPanel != null) settingsPanel.style.display = DisplayStyle.None;
        ToggleMainButtons(DisplayStyle.Flex);
    }

    /// <summary>
    /// Hides or shows the three main buttons and the score label together, keeping them out of the
    /// way while settings are open.
    /// </summary>
    private void ToggleMainButtons(DisplayStyle style)
    {
        if (playAgainButton != null) playAgainButton.style.display = style;
        if (exitButton != null) exitButton.style.display = style;
        if (settingsButton != null) settingsButton.style.display = style;
        if (scoreLabel != null) scoreLabel.style.display = style;
    }

    private void OnPlayAgainClicked()
    {
        // Time.timeScale persists across scene loads, so it is reset to 1 before reloading in case
        // gameplay changed it.
        Time.timeScale = 1f;
        SceneFader fader = Object.FindAnyObjectByType<SceneFader>();
        if (fader != null)
        {
            // Reloads the active scene by name, through the fader's transition when one exists and
            // directly otherwise.
            fader.FadeToScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    private void OnExitClicked()
    {
        Debug.Log("Игра закрывается...");
        Application.Quit();
    }

    /// <summary>
    /// Removes the same handlers that Awake added, from the same elements.
    /// </summary>
    void OnDestroy()
    {
        if (playAgainButton != null) playAgainButton.clicked -= OnPlayAgainClicked;
        if (exitButton != null) exitButton.clicked -= OnExitClicked;
        if (settingsButton != null) settingsButton.clicked -= OnSettingsClicked;
        if (backButton != null) backButton.clicked -= OnBackClicked;
        
        if (languageDropdown != null) languageDropdown.UnregisterValueChangedCallback(OnLanguageChanged);
        if (musicSlider != null) musicSlider.UnregisterValueChangedCallback(OnMusicVolumeChanged);
        if (sfxSlider != null) sfxSlider.UnregisterValueChangedCallback(OnSFXVolumeChanged);
    }
}
