using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;
using UnityEngine.Audio; // Нужно для управления аудиомикшером

/// <summary>
/// Drives the main menu: wires buttons and settings, pushes volumes into the mixer and
/// re-translates on language change.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    [Header("Настройки сцены")]
    [Tooltip("Точное название вашей игровой сцены")]
    public string gameSceneName = "суена2"; 
    
    [Header("Настройки аудиомикшера")]
    [Tooltip("Перетащите сюда ваш MainMixer из папки проекта")]
    public AudioMixer mainMixer; // Ссылка на файл микшера

    private UIDocument uiDocument;
    
    // Кнопки главного экрана
    private Button playButton;
    private Button settingsButton;
    
    // Панели и элементы настроек
    private VisualElement settingsPanel;
    private Slider musicSlider;
    private Slider sfxSlider;
    private VisualElement loadingPanel;
    private Toggle soundToggle;
    private DropdownField languageDropdown;
    private Button backButton;

    // Кнопка и панель «О игре»
    private Button aboutButton;
    private VisualElement aboutPanel;
    private Button aboutBackButton;

    void Awake()
    {
        uiDocument = GetComponent<UIDocument>();
        // Without a UIDocument every element reference stays null and all later handlers skip
        // their work.
        if (uiDocument == null) { return; }
        
        VisualElement root = uiDocument.rootVisualElement;

        // Ищем элементы на экране
        playButton = root.Q<Button>("play-button");
        settingsButton = root.Q<Button>("settings-button");
        settingsPanel = root.Q<VisualElement>("settings-panel");
        
        musicSlider = root.Q<Slider>("MusicSlider");
        sfxSlider = root.Q<Slider>("SFXSlider");
        loadingPanel = root.Q<VisualElement>("LoadingPanel");
        soundToggle = root.Q<Toggle>("sound-toggle"); // Выключатель звука
        languageDropdown = root.Q<DropdownField>("language-dropdown");
        backButton = root.Q<Button>("back-button");

        // Поиск кнопки и панели «О игре»
        aboutButton = root.Q<Button>("about-button");
        aboutPanel = root.Q<VisualElement>("about-panel");
        aboutBackButton = root.Q<Button>("about-back-button");

        // Инициализация слайдеров текущими значениями из микшера
        InitSettingsValues();

        // Регистрация событий на кнопки с красивыми эффектами
        if (playButton != null)
        {
            playButton.clicked += OnPlayButtonClicked;
            SetupButtonEffects(playButton);
        }
        
        if (settingsButton != null)
        {
            settingsButton.clicked += OnSettingsButtonClicked;
            SetupButtonEffects(settingsButton);
        }

        if (backButton != null)
        {
            backButton.clicked += OnBackButtonClicked;
            SetupButtonEffects(backButton);
        }

        // Регистрация кликов для раздела «О игре»
        if (aboutButton != null)
        {
            aboutButton.clicked += OnAboutButtonClicked;
            SetupButtonEffects(aboutButton);
        }

        if (aboutBackButton != null)
        {
            aboutBackButton.clicked += OnAboutBackButtonClicked;
            SetupButtonEffects(aboutBackButton);
        }

        // Регистрация событий на ПОСТОЯННОЕ изменение ползунков и выключателей
        if (musicSlider != null)
            musicSlider.RegisterValueChangedCallback(OnMusicVolumeChanged);
        
        if (sfxSlider != null)
            sfxSlider.RegisterValueChangedCallback(OnSFXVolumeChanged);
        
        if (soundToggle != null)
            soundToggle.RegisterValueChangedCallback(OnSoundToggled);

        // Подписка на мгновенное изменение языка в выпадающем списке
        if (languageDropdown != null)
            languageDropdown.RegisterValueChangedCallback(OnLanguageChanged);
    }

    // Вспомогательный метод для создания анимации масштабирования (Juice) для кнопок без USS
    void SetupButtonEffects(Button button)
    {
        // Устанавливаем опорную точку масштабирования точно в центр кнопки
        button.style.transformOrigin = new TransformOrigin(Length.Percent(50), Length.Percent(50));
        bool hovered = false;

        // Эффект при наведении курсора мыши (слегка увеличиваем)
        button.RegisterCallback<PointerEnterEvent>((evt) => 
        {
            hovered = true;
            button.style.scale = new Scale(new Vector3(1.05f, 1.05f, 1f));
        });

        // Эффект при убирании курсора (возвращаем в исходное положение)
        button.RegisterCallback<PointerLeaveEvent>((evt) => 
        {
            hovered = false;
            button.style.scale = new Scale(new Vector3(1.0f, 1.0f, 1f));
        });

        // Эффект при сильном зажиме кнопки мыши (слегка уменьшаем)
        button.RegisterCallback<PointerDownEvent>((evt) => 
        {
            button.style.scale = new Scale(new Vector3(0.95f, 0.95f, 1f));
        });

        // Эффект при отпускании кнопки мыши (резиновый отскок)
        button.RegisterCallback<PointerUpEvent>((evt) => 
        {
            // Returns to the hover size while the pointer is still over the button, else to 1.
            float size = hovered ? 1.05f : 1.0f;
            button.style.scale = new Scale(new Vector3(size, size, 1f));
        });
    }

    void Start()
    {
        // Скрываем панель «О игре» при запуске
        if (aboutPanel != null)
        {
            aboutPanel.style.display = DisplayStyle.None;
        }

        // Прогоняем переведенные тексты по главному экрану при запуске сцены
        TranslateMainMenuScreen();
    }

    // Метод для инициализации настроек в дропдауне и ползунках
    void InitSettingsValues()
    {
        // Настраиваем языковой выбор
        if (languageDropdown != null)
        {
            languageDropdown.choices = new System.Collections.Generic.List<string>() { "English", "Russian" };
            // Mirrors the stored language so returning to the menu shows the previous choice.
            languageDropdown.value = (LocalizationManager.Instance != null && LocalizationManager.Instance.currentLanguage == LocalizationManager.Language.English) ? "English" : "Russian";
        }

        // Настраиваем ползунки громкости
        if (musicSlider != null)
        {
            // The slider covers -40..0 dB; the handlers treat -39 and below as silence.
            musicSlider.lowValue = -40f;
            musicSlider.highValue = 0f;
            
            // Пытаемся подтянуть реальное значение из Audio Mixer
            float mVol;
            // "MusicVol" and "SFXVol" must be exposed parameters on the mixer; if reading fails
            // the slider defaults to 0 dB.
            if (mainMixer != null && mainMixer.GetFloat("MusicVol", out mVol))
            {
                musicSlider.value = mVol;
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
            
            float sVol;
            if (mainMixer != null && mainMixer.GetFloat("SFXVol", out sVol))
            {
                sfxSlider.value = sVol;
            }
            else
            {
                sfxSlider.value = 0f;
            }
        }

        // Синхронизируем сам чекбокс с текущей громкостью музыки
        if (soundToggle != null)
        {
            // Если громкость музыки опущена в "минимум", значит звук считается выключенным
            float mVol;
            if (mainMixer != null && mainMixer.GetFloat("MusicVol", out mVol))
            {
                // Uses the same -39 dB threshold as the slider handlers, so a muted level of -80
                // reads as off.
                soundToggle.value = mVol > -39f;
            }
            else
            {
                soundToggle.value = true;
            }
        }
    }

    // Логика запуска игры
    void OnPlayButtonClicked()
    {
        // Сброс поставленной на паузу игровой логики перед выходом
        Time.timeScale = 1f; 

        SceneFader fader = Object.FindAnyObjectByType<SceneFader>();
        if (fader != null)
        {
            fader.FadeToScene(gameSceneName);
        }
        else
        {
            SceneManager.LoadScene(gameSceneName);
        }
    }

    // Показ панели настроек
    void OnSettingsButtonClicked()
    {
        if (settingsPanel != null)
        {
            settingsPanel.style.display = DisplayStyle.Flex;
        }

        HideMainMenuButtons();
    }

    // Скрытие панели настроек
    void OnBackButtonClicked()
    {
        if (settingsPanel != null)
        {
            settingsPanel.style.display = DisplayStyle.None;
        }

        ShowMainMenuButtons();
    }

    // Показ раздела «О игре»
    void OnAboutButtonClicked()
    {
        if (aboutPanel != null)
        {
            aboutPanel.style.display = DisplayStyle.Flex;
        }
        HideMainMenuButtons();
    }

    // Скрытие раздела «О игре»
    void OnAboutBackButtonClicked()
    {
        if (aboutPanel != null)
        {
            aboutPanel.style.display = DisplayStyle.None;
        }
        ShowMainMenuButtons();
    }

    // Вспомогательные методы для скрытия и показа кнопок главного меню
    void HideMainMenuButtons()
    {
        if (playButton != null) playButton.style.display = DisplayStyle.None;
        if (settingsButton != null) settingsButton.style.display = DisplayStyle.None;
        if (aboutButton != null) aboutButton.style.display = DisplayStyle.None;
    }

    void ShowMainMenuButtons()
    {
        if (playButton != null) playButton.style.display = DisplayStyle.Flex;
        if (settingsButton != null) settingsButton.style.display = DisplayStyle.Flex;
        if (aboutButton != null) aboutButton.style.display = DisplayStyle.Flex;
    }

    // ====== ЛОГИКА НАСТРОЕК ======

    // Синхронизация громкости музыки (при -40dB звук полностью заглушается до -80dB)
    void OnMusicVolumeChanged(ChangeEvent<float> evt)
    {
        // While the sound toggle is off the slider only moves; turning sound on applies it.
        if (mainMixer != null && (soundToggle == null || soundToggle.value))
        {
            // -39 dB or lower is pushed to -80 dB for full silence; a value of -20 passes through
            // unchanged.
            float valueToSet = evt.newValue <= -39f ? -80f : evt.newValue;
            mainMixer.SetFloat("MusicVol", valueToSet);
        }
    }

    // Синхронизация громкости звуковых эффектов (при -40dB звук полностью заглушается до -80dB)
    void OnSFXVolumeChanged(ChangeEvent<float> evt)
    {
        if (mainMixer != null && (soundToggle == null || soundToggle.value))
        {
            // Same -39 dB to -80 dB mute rule and sound-toggle check as the music slider.
            float valueToSet = evt.newValue <= -39f ? -80f : evt.newValue;
            mainMixer.SetFloat("SFXVol", valueToSet);
        }
    }

    // Глобальное включение/выключение звука через чекбокс
    void OnSoundToggled(ChangeEvent<bool> evt)
    {
        if (mainMixer != null)
        {
            if (evt.newValue) // Вкл = восстанавливаем позиции ползунков
            {
                // Turning sound back on re-applies the slider values with the slider handlers'
                // -39 dB to -80 dB mute mapping.
                float mVal = musicSlider != null ? musicSlider.value : 0f;
                float sVal = sfxSlider != null ? sfxSlider.value : 0f;
                mainMixer.SetFloat("MusicVol", mVal <= -39f ? -80f : mVal);
                mainMixer.SetFloat("SFXVol", sVal <= -39f ? -80f : sVal);
            }
            else // Выкл = полностью опускаем громкость в минимум
            {
                // Muting writes only the mixer; slider positions are kept so they can be restored
                // later.
                mainMixer.SetFloat("MusicVol", -80f);
                mainMixer.SetFloat("SFXVol", -80f);
            }
        }
    }

    // МОМЕНТАЛЬНЫЙ перевод при выборе языка в выпадающем списке главного меню
    void OnLanguageChanged(ChangeEvent<string> evt)
    {
        string selection = evt.newValue;
        // Ignores placeholder text in both languages and empty values, which are not real language
        // choices.
        if (selection == "Language" || selection == "Язык" || string.IsNullOrEmpty(selection)) return;

        Debug.Log("Выбран язык в главном меню: " + selection);

        LocalizationManager locManager = LocalizationManager.Instance;
        if (locManager == null)
        {
            // Falls back to a search in case the singleton reference is not set yet.
            locManager = Object.FindAnyObjectByType<LocalizationManager>();
        }

        if (locManager != null && uiDocument != null)
        {
            // Ставим выбранный язык в менеджер
            locManager.SetLanguage(selection);

            // Мгновенно обновляем текст всех кнопок на экране
            TranslateMainMenuScreen();
        }
    }

    // Применение переводов к интерфейсу главного меню
    void TranslateMainMenuScreen()
    {
        LocalizationManager locManager = LocalizationManager.Instance;
        if (locManager == null) locManager = Object.FindAnyObjectByType<LocalizationManager>();

        if (locManager != null && uiDocument != null)
        {
            locManager.FindAndTranslateEverything(uiDocument.rootVisualElement);
        }
    }

    /// <summary>
    /// Only click handlers are removed; slider, toggle and pointer callbacks remain on the
    /// elements.
    /// </summary>
    void OnDestroy()
    {
        // Очищаем события от утечек памяти
        if (playButton != null) playButton.clicked -= OnPlayButtonClicked;
        if (settingsButton != null) settingsButton.clicked -= OnSettingsButtonClicked;
        if (backButton != null) backButton.clicked -= OnBackButtonClicked;
        if (aboutButton != null) aboutButton.clicked -= OnAboutButtonClicked;
        if (aboutBackButton != null) aboutBackButton.clicked -= OnAboutBackButtonClicked;
    }
}
