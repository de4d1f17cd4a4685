/*
 * Stores Russian and English strings under text keys and writes them into named UI Toolkit
 * elements. One instance survives scene loads and holds the current language. GetText resolves a
 * key for that language, and FindAndTranslateEverything applies it to specific buttons, sliders, a
 * toggle and a dropdown found by name under a given root. SetLanguage only changes the stored
 * language, so callers must run the translation again afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements; // Подключаем Native UI Toolkit

public class LocalizationManager : MonoBehaviour
{
    // Запоминаем выбранный язык между сценами
    public static LocalizationManager Instance { get; private set; }

    [Header("Текущий язык")]
    public Language currentLanguage = Language.Russian;

    /// <summary>
    /// The enum order matters because SetLanguage(int) casts the index directly, so 0 is English
    /// and 1 is Russian.
    /// </summary>
    public enum Language { English, Russian }

    private struct Translation
    {
        public string russian;
        public string english;
        public Translation(string ru, string en) { russian = ru; english = en; }
    }

    /// <summary>
    /// Each key holds one pair of strings; a key missing here comes back unchanged from GetText.
    /// </summary>
    private Dictionary<string, Translation> localizationDatabase = new Dictionary<string, Translation>
    {
        { "menu_play", new Translation("Играть", "Play") },
        { "menu_settings", new Translation("Настройки", "Settings") },
        { "menu_back", new Translation("Назад", "Back") },
        { "menu_volume", new Translation("Громкость", "Volume") },
        { "menu_volume_music", new Translation("Громкость музыки", "Music Volume") },
        { "menu_volume_sfx", new Translation("Громкость эффектов", "SFX Volume") },
        { "menu_sound_short", new Translation("Звук", "Sound") },
        { "menu_language", new Translation("Язык", "Language") },
        { "menu_exit", new Translation("Выход", "Exit") },
        { "about-button", new Translation("О игре", "About Game") },
        { "game_over_title", new Translation("ИГРА ОКОНЧЕНА", "GAME OVER") },
        { "game_score_prefix", new Translation("Ваш счет: ", "Your score: ") },
        { "game_score", new Translation("Счет: ", "Score: ") },
        { "game_restart", new Translation("Играть еще раз", "Play Again") }
    };

    void Awake()
    {
        // Устанавливаем синглтон, чтобы не терять параметры при загрузке игровой сцены
        if (Instance == null)
        {
            Instance = this;
            // DontDestroyOnLoad works only on root objects, so the object is detached from any
            // parent first.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A second manager, such as one placed again in a reloaded scene, removes itself so
            // the surviving instance keeps its language.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Автоматически прогоняем текст по найденному документу при запуске сцены
        UIDocument doc = Object.FindAnyObjectByType<UIDocument>();
        // Only the first UIDocument found is translated; any other documents keep their text.
        if (doc != null && doc.rootVisualElement != null)
        {
            FindAndTranslateEverything(doc.rootVisualElement);
        }
    }
    
    // Метод для получения перевода текста по ключу
    public string GetText(string key)
    {
        if (localizationDatabase != null && localizationDatabase.ContainsKey(key))
        {
            // Any language value other than English falls through to the Russian text.
            return currentLanguage == Language.English ? localizationDatabase[key].english : localizationDatabase[key].russian;
        }
        return key; // Вернет саму строку, если перевод не найден
    }

    // Поиск элементов UI по нативному VisualElement и подстановка перевода
    public void FindAndTranslateEverything(VisualElement root)
    {
        if (root == null) return;

        // Переводим кнопки главного меню
        Button playBtn = root.Q<Button>("play-button");
        Button settingsBtn = root.Q<Button>("settings-button");
        Button backBtn = root.Q<Button>("back-button");
        Button aboutBtn = root.Q<Button>("about-button");

        if (playBtn != null) playBtn.text = GetText("menu_play");
        if (settingsBtn != null) settingsBtn.text = GetText("menu_settings");
        if (backBtn != null) backBtn.text = GetText("menu_back");
        // This button's element name is also its lookup key.
        if (aboutBtn != null) aboutBtn.text = GetText("about-button");

        // Переводим ползунки и элементы панели настроек
        Slider musicSlider = root.Q<Slider>("MusicSlider");
        Slider sfxSlider = root.Q<Slider>("SFXSlider");

        if (musicSlider != null) musicSlider.label = GetText("menu_volume_music");
        if (sfxSlider != null) sfxSlider.label = GetText("menu_volume_sfx");
        
        // Поиск выключателя и языка с учетом различных опечаток в UXML
        Toggle soundToggle = root.Q<Toggle>("sound-toggle") ?? root.Q<Toggle>("sound-togge");
        // The toggle is found under either of two element names, and the second is tried only when
        // the first finds nothing.
        if (soundToggle != null) soundToggle.label = GetText("menu_sound_short"); // Безопасный запасной вариант
        
        DropdownField langDropdown = root.Q<DropdownField>("language-dropdown");
        // Only the dropdown's label is translated; its choice list is left untouched.
        if (langDropdown != null) langDropdown.label = GetText("menu_language");
    }

    // Методы для смены языка во всплывающей Native Select панели
    public void SetLanguage(int languageIndex)
    {
        // The index is cast without a range check, and GetText treats any value other than English
        // as Russian.
        currentLanguage = (Language)languageIndex;
        Debug.Log($"[LocalizationManager] Язык изменен на: {currentLanguage}");
    }
    
    public void SetLanguage(string languageName)
    {
        // The match is exact and case-sensitive: "English" selects English, and any other string,
        // including "english" or an empty string, selects Russian.
        currentLanguage = (languageName == "English") ? Language.English : Language.Russian;
        Debug.Log($"[LocalizationManager] Язык изменен на: {currentLanguage}");
    }
}
