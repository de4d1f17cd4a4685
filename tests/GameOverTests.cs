/*
 * Checks how the game ends and what follows: a crate settling in the top row, a crate landing on
 * the player, and the game-over screen's buttons and keys. Each test reloads the game scene, so
 * the shared static world starts fresh. Crates are placed by hand after the crane is stopped, and
 * time freezing at timeScale 0 marks the moment the game ended.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UIElements;
using Xunit;

public class GameOverTests
{
    static GameOverMenuController Screen => Object.FindAnyObjectByType<GameOverMenuController>();

    [Fact]
    public void CrateLandingInTheTopRowEndsTheGame()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        // Column 0 is filled through row 13, so the dropped crate can only settle in row 14, the
        // top row.
        for (int r = 0; r < 14; r++) Game.Fill(0, r);
        // One cleared line puts 100 on the score, which the game-over text must then show.
        ScoreManager.Instance.RegisterLineDestruction();
        // The cursor is locked and hidden first, so the test can show that game over frees it.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        FallingBox crate = Game.Drop(0);

        string log = Game.WaitUntil(() => Time.timeScale == 0f);
        Assert.Same(crate.gameObject, GridManager.Instance.GetBoxAt(0, 14));
        Assert.False(ScoreManager.Instance.gameObject.activeSelf);
        Assert.True(Object.FindAnyObjectByType<SceneFader>().gameObject.activeSelf);
        Assert.Equal(DisplayStyle.Flex, Game.Q<VisualElement>(Screen, "game-over-panel").style.display);
        Assert.Equal("Ваш счет: 100", Game.Q<Label>(Screen, "score-text").text);
        Assert.Contains("[audio] UIGameOver_Effects plays game_over_stinger at volume 0.2", log);
        Assert.Contains("[audio] GameMusicPlayer plays game_over_music at volume 1", log);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        Game.Do("wait 1");
        // Time is frozen, so after a further second the crate is still at the centre of the top
        // row: 14.5 cells × 0.7 = 10.15.
        Assert.Equal(14.5f * 0.7f, crate.transform.position.y, 3);
    }

    [Fact]
    public void GameOverRunsOnceAndMutesTheStingerFromMinus39()
    {
        Game.Open(Scenes.Game);
        AudioMixer mixer = Screen.mainMixer;
        try
        {
            // The mixer outlives the scene reload, so the finally block below puts it back for the
            // tests that follow.
            mixer.SetFloat("SFXVol", -39f);
            string log = Game.Do("send GridManager GameOver");
            Assert.Contains("[audio] UIGameOver_Effects plays game_over_stinger at volume 0", log);
            // A second GameOver message plays no sound, which shows the game-over step runs only
            // once.
            Assert.DoesNotContain("[audio]", Game.Do("send GridManager GameOver"));
        }
        finally
        {
            mixer.SetFloat("SFXVol", 0f);
        }
    }

    [Fact]
    public void FallingCrateCrushesThePlayerUnderIt()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        Game.Do($"move Player {Game.ColumnX(3)} 0");
        Game.Drop(3);

        string log = Game.WaitUntil(() => Time.timeScale == 0f);
        Assert.Contains("[log] Ящик раздавил игрока! GAME OVER!", log);
        // The crate that crushed the player is never stored in the grid.
        Assert.Null(GridManager.Instance.GetBoxAt(3, 0));
    }

    [Fact]
    public void CrateMeetingThePlayerAboveItCrushesNobody()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        Game.Do("wait 1.1");
        FallingBox crate = Game.Drop(3);
        Game.Do("wait 1");
        // A fall speed of zero holds the crate in mid-air, so the player can be placed a quarter
        // unit above its centre.
        crate.fallSpeed = 0f;
        float y = crate.transform.position.y;

        string log = Game.Do($"move Player {Game.ColumnX(3)} {y + 0.25f}", "wait 0.1");
        Assert.Contains("[log] Игрок запрыгнул на ящик сверху. Геймовер отменён.", log);
        Assert.DoesNotContain("раздавил", log);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void GameOverScreenButtonsAndKeys()
    {
        Game.Open(Scenes.Game, "send GridManager GameOver", "click settings-button");
        Assert.Equal(DisplayStyle.Flex, Game.Q<VisualElement>(Screen, "settings-panel").style.display);
        // The play-again button is hidden while the settings panel is open.
        Assert.Equal(DisplayStyle.None, Game.Q<Button>(Screen, "play-again").style.display);
        Game.Do("click back-button");
        Assert.Equal(DisplayStyle.None, Game.Q<VisualElement>(Screen, "settings-panel").style.display);

        GridManager first = GridManager.Instance;
        // The reload is delayed: after 0.2 s the old grid is still there, but after 0.6 s in total
        // it has been replaced.
        Game.Do("click play-again", "wait 0.2");
        Assert.Same(first, GridManager.Instance);
        Game.Do("wait 0.4");
        Assert.NotSame(first, GridManager.Instance);
        Assert.Equal(1f, Time.timeScale);

        first = GridManager.Instance;
        Game.Do("send GridManager GameOver", "key r down", "wait 0.04", "key r up");
        Assert.NotSame(first, GridManager.Instance);
        Assert.Equal(1f, Time.timeScale);

        // Player.Run reads a script and is not wrapped by the Game helpers, so its output is
        // captured here by hand.
        StringWriter output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try { Player.Run(new StringReader("send GridManager GameOver\nclick exit\nshow\n"), Scenes.Game); }
        finally { System.Console.SetOut(console); }
        Assert.Contains("[log] Игра закрывается...", output.ToString());
        // After the exit command, the later show command prints no UI lines.
        Assert.DoesNotContain("[ui]", output.ToString());
    }
}
