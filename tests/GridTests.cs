/*
 * Checks the crate grid, which has 12 columns and 15 rows of 0.7-unit cells starting at x = -4.2.
 * It covers the crane's drops, falling and landing, clearing full rows with combos, the bounds and
 * push rules, pushing crates, impact effects and gizmos, and restarting. Most tests stop the crane
 * and then drop crates or fill cells themselves. They step frames in 0.02 s waits and read the
 * outcome from grid cells, the score, objects found in the scene and the printed log. Column
 * centres come from Game.ColumnX; for example, column 3 has its centre at -4.2 + 3 × 0.7 + 0.35 =
 * -1.75.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GridTests
{
    static GridManager Grid => GridManager.Instance;

    [Fact]
    public void CraneDropsCratesUnderTheHookAsTheWinchSwings()
    {
        string log = Game.Open(Scenes.Game);
        Assert.Contains("[audio] GameMusicPlayer plays gameplay_music at volume 1", log);
        Transform hook = Object.FindAnyObjectByType<CranesSpawner>().craneHook;

        // The first crate appears between 0.98 s and 1.02 s, so the hook's x is read just before
        // it appears and the crate's x is compared just after.
        Game.Do("wait 0.98");
        float hookX = hook.position.x;
        Game.Do("wait 0.04");
        FallingBox crate = Object.FindAnyObjectByType<FallingBox>();
        Assert.InRange(crate.transform.position.x - hookX, -0.45f, 0.45f);
        Assert.Equal(Grid.transform.position.z, crate.transform.position.z);

        List<float> xs = new List<float>();
        // These 400 frames of 0.02 s give 8 s of swinging, and by the end exactly five crates
        // exist.
        for (int i = 0; i < 400; i++) { Game.Do("wait 0.02"); xs.Add(hook.position.x); }
        Assert.Equal(5, Object.FindObjectsByType<FallingBox>(FindObjectsSortMode.None).Length);
        int right = xs.IndexOf(xs.Max());
        // The hook's rightmost point is the centre of column 11, and the next sample is already
        // further left, so the hook turns back there.
        Assert.Equal(Game.ColumnX(11), xs[right], 2);
        Assert.True(xs[right + 1] < xs[right]);
        Assert.Equal(Game.ColumnX(0), xs.Min(), 1);
    }

    [Fact]
    public void FallingCrateSnapsToItsColumnAndLandsOnTheBottomOrACrate()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        FallingBox first = Game.Drop(4);
        // The crate is pushed 0.3 off its column; a single frame puts it back on the column
        // centre.
        first.transform.position += new Vector3(0.3f, 0, 0);
        Game.Do("wait 0.02");
        Assert.Equal(Game.ColumnX(4), first.transform.position.x, 3);

        string log = Game.WaitUntil(() => !first.isFalling);
        // A crate resting on the bottom sits at the centre of row 0 (0.5 × 0.7 = 0.35); a crate on
        // top of it sits at 1.5 × 0.7 = 1.05.
        Assert.Equal(0.35f, first.transform.position.y, 3);
        Assert.Same(first.gameObject, Grid.GetBoxAt(4, 0));
        Assert.Contains("plays attud at volume 1", log);

        FallingBox second = Game.Drop(4);
        Game.WaitUntil(() => !second.isFalling);
        Assert.Equal(1.05f, second.transform.position.y, 3);
        Assert.Same(second.gameObject, Grid.GetBoxAt(4, 1));
    }

    [Fact]
    public void FullRowExplodesForPointsAndTheCratesAboveDrop()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        Vector3 camera = CameraShaker.Instance.transform.position;
        // Columns 0 to 10 are dropped first, and then a crate in column 3 settles on row 1. Column
        // 11 is dropped last, so it completes row 0 and only that row.
        List<FallingBox> row = Enumerable.Range(0, 11).Select(Game.Drop).ToList();
        Game.Do("wait 0.5");
        FallingBox above = Game.Drop(3);
        Game.WaitUntil(() => !above.isFalling);
        FallingBox last = Game.Drop(11);

        string log = Game.WaitUntil(() => ScoreManager.Instance.GetCurrentScore() > 0) + Game.Do("wait 0.04");
        Assert.Equal(100, ScoreManager.Instance.GetCurrentScore());
        Assert.Equal("Счет: 100", Game.Q<UnityEngine.UIElements.Label>(ScoreManager.Instance, "score-label").text);
        TextMeshPro popup = Object.FindAnyObjectByType<TextMeshPro>();
        Assert.Equal("+100", popup.text);
        Assert.Equal(Color.white, popup.color);
        Assert.Contains("[audio] SFX_explosion plays explosion at volume 0.2", log);
        // Clearing the row shakes the camera away from where it started; after 1.5 s it is back
        // where it was.
        Assert.NotEqual(camera, CameraShaker.Instance.transform.position);

        Game.Do("wait 1.5");
        Assert.True(row.All(c => c == null) && last == null);
        Assert.Null(Object.FindAnyObjectByType<TextMeshPro>());
        Assert.Equal(camera, CameraShaker.Instance.transform.position);
        Assert.Same(above.gameObject, Grid.GetBoxAt(3, 0));
        // Once row 0 is gone, the crate that was above it falls from row 1 to row 0.
        Assert.Equal(0.35f, above.transform.position.y, 3);
    }

    [Fact]
    public void CheckLinesClearsEveryFullRowAsACombo()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        // Row 0 is filled completely, and row 2 is filled except for column 11.
        for (int c = 0; c < 12; c++) { Game.Fill(c, 0); if (c < 11) Game.Fill(c, 2); }
        GameObject low = Game.Fill(0, 1);
        GameObject high = Game.Fill(5, 3);

        // This crate completes row 2, so rows 0 and 2 are both cleared in one check. The score
        // rises by 300, shown as a white "+100" and a yellow combo x2 popup.
        Grid.RegisterBoxByIndices(new GameObject("Last"), 11, 2);
        Assert.Equal(new[] { "+100", "COMBO x2!" }, Object.FindObjectsByType<TextMeshPro>(FindObjectsSortMode.None).Select(t => t.text));
        Assert.Equal(Color.yellow, Object.FindObjectsByType<TextMeshPro>(FindObjectsSortMode.None)[1].color);
        Assert.Equal(300, ScoreManager.Instance.GetCurrentScore());
        Assert.Same(low, Grid.GetBoxAt(0, 0));
        // The gaps below close: the crate at (5,3) comes down to row 0 because nothing remains
        // under it in column 5.
        Assert.Same(high, Grid.GetBoxAt(5, 0));
        Assert.Null(Grid.GetBoxAt(0, 1));
        Assert.Null(Grid.GetBoxAt(5, 3));

        // Within the combo window the multiplier keeps growing; after a pause it starts again at 1.
        Game.Do("wait 1");
        Assert.Equal(3, ScoreManager.Instance.RegisterLineDestruction());
        Game.Do("wait 2.1");
        Assert.Equal(1, ScoreManager.Instance.RegisterLineDestruction());
        // Each registered line adds 100 times the multiplier returned: 300 from the combo, then
        // 100 × 3, then 100 × 1.
        Assert.Equal(300 + 300 + 100, ScoreManager.Instance.GetCurrentScore());
    }

    [Fact]
    public void GridBoundsAndPushRules()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        // Cells outside columns 0–11 and rows 0–14 read as empty rather than failing.
        Assert.Null(Grid.GetBoxAt(-1, 0));
        Assert.Null(Grid.GetBoxAt(12, 0));
        Assert.Null(Grid.GetBoxAt(0, 15));
        Game.Fill(5, 0);
        // A push fails at either edge of the grid and when the target cell is taken, as with
        // column 5 here. After game over, every push fails.
        Assert.False(Grid.CanPushBox(11, 0, 1));
        Assert.False(Grid.CanPushBox(0, 0, -1));
        Assert.False(Grid.CanPushBox(4, 0, 1));
        Assert.True(Grid.CanPushBox(6, 0, 1));
        Grid.GameOver();
        Assert.False(Grid.CanPushBox(6, 0, 1));
    }

    [Fact]
    public void PlayerPushesTheCrateBesideHimOneCell()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        FallingBox crate = Game.Drop(0);
        Game.WaitUntil(() => !crate.isFalling);

        // Holding the key for 0.3 s moves the crate by exactly one cell. Walking back the other
        // way leaves it where it is.
        string log = Game.Do("key d down", "wait 0.3", "key d up");
        Assert.Contains("[audio] WoodCrate(Clone) plays box_move at volume 1", log);
        Assert.Equal(Game.ColumnX(1), crate.transform.position.x, 3);
        Assert.Same(crate.gameObject, Grid.GetBoxAt(1, 0));
        Assert.Null(Grid.GetBoxAt(0, 0));
        Game.Do("key a down", "wait 0.3", "key a up");
        Assert.Same(crate.gameObject, Grid.GetBoxAt(1, 0));
    }

    [Fact]
    public void CratePushedOffItsSupportFallsAndTheRowIsChecked()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        // Columns 2 to 11 of row 0 are filled, so only columns 0 and 1 are open. The top crate in
        // column 0 is pushed into column 1 and falls to row 0, completing the row for 100 points.
        for (int c = 2; c < 12; c++) Game.Fill(c, 0);
        FallingBox bottom = Game.Drop(0);
        Game.WaitUntil(() => !bottom.isFalling);
        FallingBox top = Game.Drop(0);
        Game.WaitUntil(() => !top.isFalling);

        Game.Do("move Player -4.6 0.7", "key rightArrow down", "wait 0.3", "key rightArrow up");
        Game.WaitUntil(() => ScoreManager.Instance.GetCurrentScore() == 100);
        Assert.Null(Grid.GetBoxAt(1, 1));
        Assert.True(top == null);
    }

    [Fact]
    public void PushIntoAFallingCrateBlowsThePushedCrateUp()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        FallingBox resting = Game.Drop(0);
        Game.WaitUntil(() => !resting.isFalling);
        FallingBox falling = Game.Drop(1);
        // Below y = 1.2 the falling crate in column 1 is about level with the resting crate, so
        // pushing into it makes the pushed crate explode.
        Game.WaitUntil(() => falling.transform.position.y < 1.2f);

        string log = Game.Do("key d down", "wait 0.02", "key d up");
        Assert.Contains("[audio] SFX_explosion plays explosion", log);
        Assert.NotNull(GameObject.Find("SingleExplosion(Clone)"));
        Assert.True(resting == null);
        Assert.Null(Grid.GetBoxAt(0, 0));
    }

    [Fact]
    public void HardImpactRaisesDustAndPushesTheSmoke()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        ParticleSystem smoke = GameObject.Find("DustStorm").GetComponent<ParticleSystem>();
        FallingBox slow = Game.Drop(2);
        slow.fallSpeed = 1.5f;
        // The slow crate falls from 10.15 to 0.35 at 1.5 units per second, which takes about 6.5
        // s, longer than the default 5 s wait.
        Game.WaitUntil(() => !slow.isFalling, 8f);
        Assert.Null(GameObject.Find("ImpactDust(Clone)"));

        FallingBox fast = Game.Drop(6);
        Game.WaitUntil(() => !fast.isFalling);
        // The dust appears one frame after landing, at the column centre at ground level. It is
        // only made for a fast impact.
        Game.Do("wait 0.02");
        GameObject dust = GameObject.Find("ImpactDust(Clone)");
        Assert.Equal(new Vector3(Game.ColumnX(6), 0, 0), dust.transform.position);
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[200];
        smoke.GetParticles(particles);
        Assert.Contains(particles, p => p.velocity.magnitude > 0f);
    }

    [Fact]
    public void GizmoDrawsTheGridLines()
    {
        Game.Open(Scenes.Game);
        string[] lines = Game.Do("gizmos").Trim().Split('\n');
        // The gizmos draw 13 vertical lines for 12 columns and 16 horizontal lines for 15 rows.
        // The grid spans x from -4.2 to 4.2 and y from 0 to 10.5.
        Assert.Equal(13 + 16, lines.Length);
        Assert.Equal("[gizmo] (-4.2, 0, 0) -> (-4.2, 10.5, 0) RGBA(0, 1, 0, 0.3)", lines[0].Trim());
        Assert.Equal("[gizmo] (-4.2, 10.5, 0) -> (4.2, 10.5, 0) RGBA(0, 1, 0, 0.3)", lines[^1].Trim());
    }

    [Fact]
    public void RegisterClampsNegativeRowsEndsTheGameOnTopAndRestartReloads()
    {
        Game.Open(Scenes.Game);
        GridManager first = Grid;
        GameObject box = new GameObject("Box");
        // A negative row is clamped to row 0, and the game keeps running.
        Grid.RegisterBoxByIndices(box, 2, -3);
        Assert.Same(box, Grid.GetBoxAt(2, 0));
        Assert.Equal(1f, Time.timeScale);

        // Registering a crate in row 14, the top row, ends the game at once.
        Grid.RegisterBoxByIndices(new GameObject("Top"), 4, 14);
        Assert.Equal(0f, Time.timeScale);

        // The restart button reloads the game scene, bringing a new grid, an empty board and
        // normal time.
        Game.Do("send GridManager RestartGameButton", "wait 0.04");
        Assert.Equal(1f, Time.timeScale);
        Assert.NotSame(first, Grid);
        Assert.Null(Grid.GetBoxAt(2, 0));
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);
    }
}
