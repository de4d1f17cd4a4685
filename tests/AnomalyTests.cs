using System.Linq;
using UnityEngine;
using Xunit;

public class AnomalyTests
{
    static GameObject Find(string name) => GameObject.Find(name);

    [Fact]
    public void ChaosSoundsTheAlarmSpeedsTheCraneThenRestoresIt()
    {
        Game.Open(Scenes.Game);
        CranesSpawner spawner = Object.FindAnyObjectByType<CranesSpawner>();
        WinchMovement winch = Object.FindAnyObjectByType<WinchMovement>();
        Vector3 camera = CameraShaker.Instance.transform.position;

        // The forced anomaly is checked 0.1 s in, and again five seconds later, when every effect
        // must be undone: siren off, lamp gone, drop interval and winch speed back at 2, camera
        // back where it started.
        string log = Game.Do("send ChaosAnomaly TEST_ForceChaos", "wait 0.1");
        GameObject lamp = Find("RedAlarmLamp");
        Assert.NotNull(lamp);
        Assert.True(lamp.GetComponent<FlashingLight>().enabled);
        Assert.Contains("[audio] Siren plays siren at volume 1", log);
        Assert.Equal(0.45f, spawner.timeBetweenDrops);
        Assert.Equal(7f, winch.speed);
        Assert.NotEqual(camera, CameraShaker.Instance.transform.position);

        log = Game.Do("wait 5");
        Assert.Contains("[audio] Siren stops", log);
        Assert.Null(Find("RedAlarmLamp"));
        Assert.Equal(2f, spawner.timeBetweenDrops);
        Assert.Equal(2f, winch.speed);
        Assert.Equal(camera, CameraShaker.Instance.transform.position);
    }

    [Fact]
    public void BlackoutSwitchesToTheFlashlightThenBack()
    {
        Game.Open(Scenes.Game, "send ChaosAnomaly TEST_ForceBlackout");
        Assert.All(Enumerable.Range(1, 6), i => Assert.Null(Find("Light" + i)));
        Assert.NotNull(Find("Flashlight"));

        Game.Do("wait 5.1");
        Assert.All(Enumerable.Range(1, 6), i => Assert.NotNull(Find("Light" + i)));
        Assert.Null(Find("Flashlight"));
    }

    [Fact]
    public void AnomaliesWaitForTheScoreThenRestTwentySeconds()
    {
        Game.Open(Scenes.Game);
        Game.StopCrane();
        ChaosAnomaly chaos = Object.FindAnyObjectByType<ChaosAnomaly>();
        // The short check interval and a chance of 100 start an anomaly on the first check that is
        // allowed, and the 1 s duration lets its end be seen.
        chaos.checkInterval = 0.1f;
        chaos.anomalyChance = 100;
        chaos.anomalyDuration = 1f;

        // No anomaly starts before any line has been destroyed, however often the check runs.
        Assert.DoesNotContain("АНОМАЛИЯ", Game.Do("wait 2"));
        ScoreManager.Instance.RegisterLineDestruction();
        Assert.Contains("АНОМАЛИЯ", Game.Do("wait 0.2"));
        Assert.Contains("завершен", Game.Do("wait 1"));

        // Nothing at 19.5 s after the end but one by 20.5 s brackets the twenty-second rest.
        Assert.DoesNotContain("АНОМАЛИЯ", Game.Do("wait 19.5"));
        Assert.Contains("АНОМАЛИЯ", Game.Do("wait 1"));
    }

    [Fact]
    public void EffectsSpinPulseGrowAndShake()
    {
        Game.Open(Scenes.Game);
        Transform player = Find("Player").transform;
        // The player spawns tiny and reaches full scale within 1.1 s, after which the spawn effect
        // switches itself off.
        Assert.True(player.localScale.x < 0.1f);
        Game.Do("wait 1.1");
        Assert.Equal(Vector3.one, player.localScale);
        Assert.False(player.GetComponent<CharacterSpawnEffect>().enabled);

        Game.Do("send ChaosAnomaly TEST_ForceChaos", "wait 0.5");
        Transform lamp = Find("RedAlarmLamp").transform;
        // The lamp turns 250 degrees per second, so 0.5 s gives a yaw of 125.
        Assert.Equal(250f * 0.5f, lamp.eulerAngles.y, 0);
        float[] intensities = Enumerable.Range(0, 20).Select(_ => { Game.Do("wait 0.1"); return lamp.GetComponent<Light>().intensity; }).ToArray();
        Assert.All(intensities, i => Assert.InRange(i, 0f, 3f));
        // Twenty samples 0.1 s apart stay within 0..3 but spread by more than 1, so the intensity
        // pulses.
        Assert.True(intensities.Max() - intensities.Min() > 1f);

        // Waiting out the anomaly first leaves the camera at rest, so any offset comes from this
        // shake alone.
        Game.Do("wait 5");
        Vector3 camera = CameraShaker.Instance.transform.localPosition;
        CameraShaker.Instance.TriggerShake(0.2f, 0.5f);
        Game.Do("wait 0.1");
        // The 0.71 bound allows up to 0.5 on each of two axes (0.5·√2 ≈ 0.707); 0.3 s in, the
        // camera is back exactly.
        Assert.InRange(Vector3.Distance(camera, CameraShaker.Instance.transform.localPosition), 0.0001f, 0.71f);
        Game.Do("wait 0.2");
        Assert.Equal(camera, CameraShaker.Instance.transform.localPosition);
    }
}
