/*
 * Drives the main menu and game scenes through Game's text commands (click, wait, set, point) and
 * checks the UI elements that Game.Q finds by name under a given component. Each test opens a
 * scene first, then acts and asserts on styles, texts, slider values, the mixer and the active
 * scene. The volume test writes to the shared mixer directly, so it resets both channels to 0 in a
 * finally block, even when an assertion fails.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Looked up again on every use, so after Game.Open reloads the menu the new controller is
    /// returned, not the destroyed one.
    /// </summary>
    static MainMenuController Menu => Object.FindAnyObjectByType<MainMenuController>();

    [Fact]
    public void PlayFadesOutThenOpensTheGameSceneWithTimeRunning()
    {
        Game.Open(Scenes.MainMenu);
        // Time is stopped first, so the test shows that the fade still advances and that the game
        // scene is entered with timeScale set back to 1.
        Time.timeScale = 0f;
        Game.Do("click play-button", "wait 0.2");

        VisualElement overlay = Game.Q<VisualElement>(Object.FindAnyObjectByType<SceneFader>(), "fade-overlay");
        Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        // An opacity between 0.2 and 0.6 after 0.2 s means the fade has started but not finished;
        // by 0.6 s in all, the scene has switched.
        Assert.InRange(overlay.style.opacity, 0.2f, 0.6f);

        Game.Do("wait 0.4");
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(GridManager.Instance);
    }

    [Fact]
    public void SettingsAndAboutPanelsReplaceTheMenuButtonsUntilBack()
    {
        Game.Open(Scenes.MainMenu);
        Button[] buttons = { Game.Q<Button>(Menu, "play-button"), Game.Q<Button>(Menu, "settings-button"), Game.Q<Button>(Menu, "about-button") };

        // Each tuple pairs the button that opens a panel with that panel and its own back button;
        // the two panels use different back-button names.
        foreach (var (open, panelName, back) in new[] { ("settings-button", "settings-panel", "back-button"), ("about-button", "about-panel", "about-back-button") })
        {
            VisualElement panel = Game.Q<VisualElement>(Menu, panelName);
            Assert.Equal(DisplayStyle.None, panel.style.display);

            Game.Do("click " + open);
            Assert.Equal(DisplayStyle.Flex, panel.style.display);
            Assert.All(buttons, b => Assert.Equal(DisplayStyle.None, b.style.display));

            Game.Do("click " + back);
            Assert.Equal(DisplayStyle.None, panel.style.display);
            Assert.All(buttons, b => Assert.Equal(DisplayStyle.Flex, b.style.display));
        }
    }

    [Fact]
    public void VolumeSlidersStartFromTheMixerAndMuteFromMinus39()
    {
        Game.Open(Scenes.MainMenu);
        AudioMixer mixer = Menu.mainMixer;
        try
        {
            mixer.SetFloat("MusicVol", -10f);
            mixer.SetFloat("SFXVol", -5f);
            // Reopens the menu, so the sliders take the values just written to the mixer, and then
            // opens settings.
            Game.Open(Scenes.MainMenu, "click settings-button");
            Assert.Equal(-10f, Game.Q<Slider>(Menu, "MusicSlider").value);
            Assert.Equal(-5f, Game.Q<Slider>(Menu, "SFXSlider").value);
            Assert.True(Game.Q<Toggle>(Menu, "sound-toggle").value);

            string log = Game.Do("set MusicSlider -20", "set SFXSlider -39");
            // -20 passes to the mixer unchanged, but -39 is written as -80 dB: the slider's low
            // end mutes the channel.
            Assert.Equal("[mixer] MusicVol = -20 dB\n[mixer] SFXVol = -80 dB\n", log.Replace("\r", ""));

            Game.Do("set sound-toggle false");
            Assert.True(mixer.GetFloat("MusicVol", out float music) && music == -80f);
            Assert.True(mixer.GetFloat("SFXVol", out float sfx) && sfx == -80f);

            // On again, the sliders' values go back, with the mute mapping.
            Game.Do("set sound-toggle true");
            // SFX comes back as -80 because its slider is still at -39, which maps to mute.
            Assert.True(mixer.GetFloat("MusicVol", out music) && music == -20f);
            Assert.True(mixer.GetFloat("SFXVol", out sfx) && sfx == -80f);

            // A muted mixer opens with the toggle off and the slider at its floor.
            mixer.SetFloat("MusicVol", -80f);
            Game.Open(Scenes.MainMenu);
            Assert.False(Game.Q<Toggle>(Menu, "sound-toggle").value);
            Assert.Equal(-40f, Game.Q<Slider>(Menu, "MusicSlider").value);
        }
        finally
        {
            mixer.SetFloat("MusicVol", 0f);
            mixer.SetFloat("SFXVol", 0f);
        }
    }

    [Fact]
    public void LanguageRetranslatesAtOnceAndPersistsIntoTheGame()
    {
        // Chosen in the main menu's settings; the checks below read both the settings texts and
        // the main buttons.
        Game.Open(Scenes.MainMenu, "click settings-button", "set language-dropdown English");
        Assert.Equal("Back", Game.Q<Button>(Menu, "back-button").text);
        Assert.Equal("Music Volume", Game.Q<Slider>(Menu, "MusicSlider").label);
        Assert.Equal("Language", Game.Q<DropdownField>(Menu, "language-dropdown").label);

        Game.Do("click back-button");
        Assert.Equal("Play", Game.Q<Button>(Menu, "play-button").text);
        Assert.Equal("About Game", Game.Q<Button>(Menu, "about-button").text);

        // One second covers the play fade (about 0.6 s in the first test), so the game scene and
        // its score label exist before they are read.
        Game.Do("click play-button", "wait 1");
        Assert.Equal("Score: 0", Game.Q<Label>(ScoreManager.Instance, "score-label").text);

        GridManager.Instance.GameOver();
        GameOverMenuController gameOver = Object.FindAnyObjectByType<GameOverMenuController>();
        Assert.Equal("GAME OVER", Game.Q<Label>(gameOver, "gameover").text);
        Assert.Equal("Your score: 0", Game.Q<Label>(gameOver, "score-text").text);
        // The game-over dropdown shows English, so the choice made in the menu scene carried into
        // the game scene.
        Assert.Equal("English", Game.Q<DropdownField>(gameOver, "language-dropdown").value);

        Game.Do("click settings-button", "set language-dropdown Russian");
        Assert.Equal("ИГРА ОКОНЧЕНА", Game.Q<Label>(gameOver, "gameover").text);
        Assert.Equal("Громкость эффектов", Game.Q<Slider>(gameOver, "SFXSlider").label);
        // The score label belongs to another object than the game-over menu, yet it changes too,
        // so a language change updates every listener at once.
        Assert.Equal("Счет: 0", Game.Q<Label>(ScoreManager.Instance, "score-label").text);
    }

    [Fact]
    public void LanguageFallsBackToTheKeyAndToRussian()
    {
        Game.Open(Scenes.MainMenu, "click settings-button");
        LocalizationManager localization = LocalizationManager.Instance;
        // An unknown key comes back as itself instead of null or an empty string.
        Assert.Equal("no_such_key", localization.GetText("no_such_key"));

        localization.SetLanguage(0);
        Assert.Equal(LocalizationManager.Language.English, localization.currentLanguage);
        // An unknown language name gives Russian, shown by menu_settings coming back in Russian.
        localization.SetLanguage("Deutsch");
        Assert.Equal("Настройки", localization.GetText("menu_settings"));

        // The dropdown's placeholder text is not a language: nothing changes.
        localization.SetLanguage("English");
        // Unlike the unknown name passed to SetLanguage above, the placeholder set on the dropdown
        // is ignored instead of falling back to Russian.
        Game.Q<DropdownField>(Menu, "language-dropdown").value = "Язык";
        Assert.Equal(LocalizationManager.Language.English, localization.currentLanguage);
    }

    [Fact]
    public void ButtonsScaleOnHoverAndPress()
    {
        Game.Open(Scenes.MainMenu);
        Button play = Game.Q<Button>(Menu, "play-button");
        // Records the x scale after each pointer event in turn; "up" returns to the hover size,
        // not to 1, because the pointer is still over the button.
        float[] scales = new[] { "enter", "down", "up", "leave" }
            .Select(e => { Game.Do("point play-button " + e); return play.style.scale.value.x; }).ToArray();
        Assert.Equal(new[] { 1.05f, 0.95f, 1.05f, 1f }, scales);

        Game.Open(Scenes.Game);
        GameObject restart = GameObject.Find("RestartButton");
        Game.Do("point RestartButton enter");
        Assert.Equal(1.05f, restart.transform.localScale.x, 3);
        Game.Do("point RestartButton down");
        Assert.Equal(0.95f, restart.transform.localScale.x, 3);
        // Deactivating the button resets its scale to 1, so it does not stay enlarged or pressed
        // when shown again; the 3-digit precision absorbs float error.
        restart.SetActive(false);
        Assert.Equal(1f, restart.transform.localScale.x, 3);
    }
}
