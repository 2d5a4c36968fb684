/*
 * Drives the weather and scene-effect features through UI commands passed to Do, then reads the
 * results from WeatherEffectController and SceneEffectController through the static helpers below.
 * Most tests first open the weather panel through the wood box and settings page, because its
 * buttons are reached only by path. Time passes only through the wait command, and WaitFor polls a
 * condition between waits so the tests tolerate random timers. Several tests call Restart to check
 * that settings and playing state survive a reload, and one reruns private start-up methods by
 * reflection to rebuild the random pool.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Weather (random pool, the weather panel, rain watering) and the scene light effects (firefly,
/// Tyndall), driven through the settings page and the weather panel.
/// </summary>
public class WeatherTests : GameTest
{
    /// <summary>
    /// Both prefixes end in a slash, so child names are appended to them directly.
    /// </summary>
    private const string Panel = "Game/Canvas/WeatherPanel/";
    private const string Settings = "Game/Canvas/GameUI/SettingPage/";

    private static WeatherEffectController Weather => WeatherEffectController.Instance;
    /// <summary>
    /// These are properties rather than cached fields, so each use reads the current Instance and a
    /// call made after Restart holds no reference taken before it.
    /// </summary>
    private static SceneEffectController Effects => Garden.Instance.SceneEffectController;

    /// <summary>
    /// Returns the playing weathers in the fixed order Rain, Leaf, Snow, so tests can compare the
    /// result with an exact array. An empty array means nothing plays.
    /// </summary>
    private static EffectEnum[] Playing() =>
        new[] { EffectEnum.Rain, EffectEnum.Leaf, EffectEnum.Snow }.Where(Weather.IsPlaying).ToArray();

    /// <summary>
    /// Reads the particle system's live rate, as opposed to the stored particleEmissionCount that
    /// the slider test compares against it.
    /// </summary>
    private static float Emission(EffectEnum type) =>
        Weather.weatherEffects.Find(w => w.weatherType == type).particleSystem.emission.rateOverTime;

    /// <summary>Opens the wood box, its settings page and the weather panel.</summary>
    private void OpenWeatherPanel() =>
        Do("click Game/World/Garden/WoodBox", "set Game/Canvas/GameUI/Setting on", "click " + Settings + "WeatherButton");

    /// <summary>
    /// The wood box's Wallpaper button toggles borderless full screen, so a second call leaves full
    /// screen again, as the switch-off test relies on.
    /// </summary>
    private void FullScreen() => Do("click Game/World/Garden/WoodBox", "click Game/Canvas/WoodBoxUI/Wallpaper");

    /// <summary>Waits in steps (5 s unless told) until the condition holds; false after max seconds.</summary>
    private bool WaitFor(System.Func<bool> condition, int max, int step = 5)
    {
        // The condition is checked before each wait. With max 20 and step 5 it waits at 0, 5, 10
        // and 15 seconds, then stops at 20.
        for (int waited = 0; waited < max && !condition(); waited += step) Do("wait " + step);
        // Checking once more after the loop lets a condition met by the last wait still return
        // true.
        return condition();
    }

    [Fact]
    public void RandomWeatherPlaysFromThePoolForItsDurationThenWaitsAgain()
    {
        OpenWeatherPanel();
        // Clicking the Leaf and Snow icons takes them out of the random pool and turns their icons
        // Off. That leaves only Rain, which is why the first draw must be Rain.
        Do("click " + Panel + "Leaf/Leaf_Icon", "click " + Panel + "Snow/Snow_Icon");
        Assert.Contains("Leaf_Icon (960, 540): image=Leaf_Icon_Off", Do("ls " + Panel + "Leaf"));

        Assert.True(WaitFor(() => Playing().Length > 0, 20));
        Assert.Equal(new[] { EffectEnum.Rain }, Playing());
        Assert.Contains("particles=", Do("ls Game/Late/Weather/Rain"));

        // Polling every second catches the end of the rain promptly. The 3.5 s wait after it shows
        // that the next weather does not start at once.
        Assert.True(WaitFor(() => Playing().Length == 0, 30, 1));
        Do("wait 3.5");
        Assert.Empty(Playing());
        Assert.True(WaitFor(() => Playing().Length > 0, 20));

        // Snow left out of the pool in the inspector, added by the player, is drawn after a restart
        // (the start's pool build and load run again with its inspector flag off).
        Do("click " + Panel + "Rain/Rain_Icon", "click " + Panel + "Snow/Snow_Icon");
        Restart();
        // Clears Snow's inspector flag after the restart and then reruns the pool build and the
        // load. The pool then comes from the saved player choice rather than from the flag.
        Weather.weatherEffects.Find(w => w.weatherType == EffectEnum.Snow).isInRandomPool = false;
        var hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        // The pool build runs before OnLoaded, so the load applies the saved pool on top of a
        // freshly built one.
        typeof(WeatherEffectController).GetMethod("InitRandomWeatherPoolData", hidden).Invoke(Weather, null);
        typeof(WeatherEffectController).GetMethod("OnLoaded", hidden).Invoke(Weather, new object[] { SaveManager.Instance.gameData });
        // Rain and Leaf are now out of the pool, so Snow is the only weather that can be drawn in
        // the 60 s.
        Assert.True(WaitFor(() => Weather.IsPlaying(EffectEnum.Snow), 60));
    }

    [Fact]
    public void WithTheWeatherSwitchOffWeatherWaitsForBorderlessFullScreen()
    {
        OpenWeatherPanel();
        Do("click " + Settings + "ToggleWeatherButton");
        Assert.Contains("image=ToggleWeatherButton_Off", Do("ls " + Settings + "ToggleWeatherButton"));

        // Forty seconds is longer than the 20 s the other tests allow for a random draw, so an
        // empty list here shows the switch is blocking weather.
        Do("wait 40");
        Assert.Empty(Playing());

        // Borderless full screen lets weather play even with the switch off.
        FullScreen();
        Assert.True(WaitFor(() => Playing().Length > 0, 20));

        // Leaving full screen while blocked stops the weather.
        FullScreen();
        Assert.Empty(Playing());
        Assert.Equal(WallPaperType.None, WindowController.Instance.currentWallPaperType);

        // So does going from full screen to the desktop wallpaper.
        FullScreen();
        Assert.True(WaitFor(() => Playing().Length > 0, 20));
        // The half-second wait lets the switch from full screen to the desktop wallpaper finish
        // before the type is read.
        Do("click " + Settings + "DesktopWallPaperButton", "wait 0.5");
        Assert.Equal(WallPaperType.Wallpaper, WindowController.Instance.currentWallPaperType);
        Assert.Empty(Playing());
    }

    [Fact]
    public void ABlockedWeatherButtonShowsTheTipAndPlaysNothing()
    {
        OpenWeatherPanel();
        // The switch is off and the window is not in full screen, so the Once button is refused.
        Do("click " + Settings + "ToggleWeatherButton", "click " + Panel + "Rain/Rain_OnceButton", "wait 0.5");

        Assert.Empty(Playing());
        // The tip's text is localization entry 73, and only its first 30 characters are matched
        // against the Tips listing.
        Assert.Contains(GameManager.Instance.localizationMgr.GetLocalization(73u).Substring(0, 30), Do("ls Game/Canvas/Tips"));
    }

    [Fact]
    public void ContinuousWeatherStopsTheRandomTimerUntilItIsTurnedOff()
    {
        OpenWeatherPanel();
        Do("click " + Panel + "Snow/Snow_StartAndStopButton");
        Assert.Contains("image=Snow_StartAndStopButton_On", Do("ls " + Panel + "Snow"));

        // A minute is well past the 20 s the random draw takes elsewhere. Snow still being the
        // only weather shows that the random timer is stopped.
        Do("wait 60");
        Assert.Equal(new[] { EffectEnum.Snow }, Playing());

        // Another weather's loop replaces it.
        Do("click " + Panel + "Rain/Rain_StartAndStopButton");
        // Starting Rain's loop turns Snow's button Off, so only one continuous weather plays at a
        // time.
        Assert.Equal(new[] { EffectEnum.Rain }, Playing());
        Assert.Contains("image=Snow_StartAndStopButton_Off", Do("ls " + Panel + "Snow"));

        // Stopping the loop clears IsContinuousWeather and lets the random timer draw again within
        // 20 s.
        Do("click " + Panel + "Rain/Rain_StartAndStopButton");
        Assert.Empty(Playing());
        Assert.False(Weather.IsContinuousWeather);
        Assert.True(WaitFor(() => Playing().Length > 0, 20));
    }

    [Fact]
    public void TheOnceButtonPlaysAWeatherForItsDurationAndStopsItOnASecondClick()
    {
        OpenWeatherPanel();
        // Turns Leaf's loop on and then presses Once, which replaces the continuous mode with a
        // single timed play.
        Do("click " + Panel + "Leaf/Leaf_StartAndStopButton", "click " + Panel + "Leaf/Leaf_OnceButton");
        Assert.False(Weather.IsContinuousWeather);
        Assert.Contains("image=Leaf_OnceButton_On", Do("ls " + Panel + "Leaf"));

        // A second Once click stops the play. A third click starts it again, and the WaitFor below
        // checks that it ends by itself within 30 s.
        Do("click " + Panel + "Leaf/Leaf_OnceButton");
        Assert.Empty(Playing());

        Do("click " + Panel + "Leaf/Leaf_OnceButton");
        Assert.True(Weather.IsPlayingWeather(EffectEnum.Leaf));
        Assert.True(WaitFor(() => !Weather.IsPlayingWeather(EffectEnum.Leaf), 30));
    }

    [Fact]
    public void WeatherPanelSettingsAreSavedAndRestored()
    {
        OpenWeatherPanel();
        // Sets one of each kind of panel setting: Rain out of the pool at slider 10, random
        // emission for Snow, Leaf looping, fireflies disabled and Tyndall started continuously.
        // The 2 s wait lets Tyndall start.
        Do("click " + Panel + "Rain/Rain_Icon", "set " + Panel + "Rain/Rain_Slider 10", "click " + Panel + "Snow/Snow_RandomValueButton",
            "click " + Panel + "Leaf/Leaf_StartAndStopButton", "click " + Panel + "FireFly", "click " + Panel + "TyndallStartAndStop",
            "wait 2");
        // Slider value 10 is the top of the range and gives 1000 particles per second.
        Assert.Equal(1000f, Emission(EffectEnum.Rain));
        Assert.DoesNotContain("Snow_Slider", Do("ls " + Panel + "Snow"));
        float snow = Emission(EffectEnum.Snow);
        // The random count falls in the same 10 to 1000 range that the slider covers.
        Assert.InRange(snow, 10f, 1000f);
        Assert.False(Effects.IsEffectEnabled(EffectEnum.Firefly));
        Assert.True(Effects.isEffectPlaying(EffectEnum.Tyndall));
        Assert.True(Effects.IsEffectContinuous(EffectEnum.Tyndall));

        Restart();

        Assert.False(Weather.IsInPool(EffectEnum.Rain));
        // Rain's stored count survives the restart even though Rain is out of the pool and not
        // playing.
        Assert.Equal(1000f, Weather.weatherEffects.Find(w => w.weatherType == EffectEnum.Rain).particleEmissionCount);
        Assert.True(Weather.IsRandomParticleCount(EffectEnum.Snow));
        // The looping Leaf resumes on load and stays the only weather, because continuous weather
        // holds off random draws.
        Assert.Equal(new[] { EffectEnum.Leaf }, Playing());
        Assert.True(Weather.IsContinuousWeather);
        Assert.False(Effects.IsEffectEnabled(EffectEnum.Firefly));
        Assert.True(Effects.isEffectPlaying(EffectEnum.Tyndall));
        Assert.True(Effects.IsEffectContinuous(EffectEnum.Tyndall));

        // The load leaves the save as it found it, so a second start finds the same.
        Restart();
        // After a second restart, each control's shown state must still match the settings made in
        // the first run.
        OpenWeatherPanel();
        string panel = Do("ls Game/Canvas/WeatherPanel");
        Assert.Contains("Rain_Icon (960, 540): image=Rain_Icon_Off", panel);
        Assert.Contains("Rain_Slider (960, 540): slider=10", panel);
        Assert.Contains("Rain_Text (960, 540): text=\"10\"", panel);
        Assert.Contains("image=Leaf_StartAndStopButton_On", panel);
        Assert.Contains("image=FireFly_Off", panel);
        Assert.Contains("image=TyndallStartAndStop_On", panel);
    }

    [Fact]
    public void TheEmissionSliderMapsOneToTenOntoTheEmissionRange()
    {
        OpenWeatherPanel();
        // Setting 10 first makes the later 1 a change from the current value. Slider value 1 maps
        // to 10 particles per second.
        Do("set " + Panel + "Leaf/Leaf_Slider 10", "set " + Panel + "Leaf/Leaf_Slider 1");
        Assert.Equal(10f, Emission(EffectEnum.Leaf));
        Assert.Contains("Leaf_Text (960, 540): text=\"1\"", Do("ls " + Panel + "Leaf"));

        // 0 is below the slider's minimum, so the value is clamped to 1.
        Do("set " + Panel + "Leaf/Leaf_Slider 0");
        Assert.Contains("Leaf_Slider (960, 540): slider=1", Do("ls " + Panel + "Leaf"));

        // Random emission off again keeps the last rolled count and shows the slider.
        Do("click " + Panel + "Leaf/Leaf_RandomValueButton", "click " + Panel + "Leaf/Leaf_RandomValueButton");
        // Random emission on hides the slider, and off shows it again. The live rate then equals
        // the stored count, which holds the last random roll.
        Assert.Contains("Leaf_Slider", Do("ls " + Panel + "Leaf"));
        Assert.Equal(Weather.weatherEffects.Find(w => w.weatherType == EffectEnum.Leaf).particleEmissionCount, Emission(EffectEnum.Leaf));
    }

    [Fact]
    public void RainWatersEveryMushroomWhileItRains()
    {
        // Mounds are excluded, so only grown mushrooms are checked for watering.
        var grown = Garden.Instance.currentMushrooms.Where(m => m.growthType != MushroomGrowthType.Mound).ToList();
        Assert.NotEmpty(grown);
        // Water starts at 20, so any rise can come only from the rain during the next two seconds.
        foreach (var mushroom in grown) mushroom.currentWater = 20f;

        OpenWeatherPanel();
        Do("click " + Panel + "Rain/Rain_StartAndStopButton", "wait 2");
        Assert.All(grown, m => Assert.True(m.currentWater > 20f));

        Do("click " + Panel + "Rain/Rain_StartAndStopButton");
        // After the rain stops, water is reset to 20. Eight seconds later none may be above it:
        // water may fall but not rise.
        foreach (var mushroom in grown) mushroom.currentWater = 20f;
        Do("wait 8");
        Assert.All(grown, m => Assert.True(m.currentWater <= 20f));
    }

    [Fact]
    public void RainStillFallingAfterARestartKeepsWatering()
    {
        OpenWeatherPanel();
        // Rain is started as a loop, so it is saved as playing and resumes after Restart.
        Do("click " + Panel + "Rain/Rain_StartAndStopButton");
        Restart();

        // The mushrooms are gathered after Restart, so the list reflects the reloaded garden.
        var grown = Garden.Instance.currentMushrooms.Where(m => m.growthType != MushroomGrowthType.Mound).ToList();
        foreach (var mushroom in grown) mushroom.currentWater = 20f;
        Do("wait 2");
        Assert.Equal(new[] { EffectEnum.Rain }, Playing());
        Assert.All(grown, m => Assert.True(m.currentWater > 20f));
    }

    [Fact]
    public void SceneEffectsStartOnTheirTimersPlayAndCoolDownAndFirefliesWaitForTheNight()
    {
        // Single throws unless exactly one group has the effect.
        var tyndall = Effects.sceneEffectGroup.Single(g => g.effectEnum == EffectEnum.Tyndall);
        var firefly = Effects.sceneEffectGroup.Single(g => g.effectEnum == EffectEnum.Firefly);

        // Nothing runs in the small window; in full screen the fireflies wait for the night.
        Do("wait 10");
        // A timer still at 0 after ten seconds shows that the timers do not run in the small
        // window.
        Assert.Equal(0f, tyndall.effectTimer);
        FullScreen();
        Do("wait 10");
        // In full screen the Tyndall timer counts seconds, so ten seconds give about 10, while the
        // firefly timer stays at 0 by day.
        Assert.InRange(tyndall.effectTimer, 9f, 11f);
        Assert.Equal(0f, firefly.effectTimer);

        // The time-change button switches between day and night. The 3 s wait covers the change
        // before IsAtNight is read.
        Do("click Game/World/Garden/WoodBox", "set Game/Canvas/GameUI/Setting on", "click " + Settings + "TimeChangeButton", "wait 3");
        Assert.True(Garden.Instance.IsAtNight());
        Assert.True(firefly.effectTimer > 0f);

        // Up to 300 s allows the timer to reach its start point. Once Tyndall plays, its circle
        // has spawned particles.
        Assert.True(WaitFor(() => Effects.isEffectPlaying(EffectEnum.Tyndall), 300));
        Assert.True(tyndall.isPlaying);
        Assert.Contains("particles=", Do("ls Game/World/Garden/SceneEffects/TyndallCircle(Clone)"));
        // The new time's colour reaches the circle's live particles without thinning them out.
        Do("click " + Settings + "TimeChangeButton", "wait 2.2");
        string circle = Do("ls Game/World/Garden/SceneEffects/TyndallCircle(Clone)");
        // Parses the particle count from the listing and requires more than 15, so a colour change
        // that cleared or thinned the particles fails. The listing is the failure message.
        Assert.True(int.Parse(Regex.Match(circle, @"particles=(\d+)").Groups[1].Value) > 15, circle);
        // This third switch returns to night before the cool-down is awaited.
        Do("click " + Settings + "TimeChangeButton", "wait 3");
        // Tyndall ends its play and enters cool-down within 65 s.
        Assert.True(WaitFor(() => tyndall.isColdDowning, 65));
        Assert.False(Effects.isEffectPlaying(EffectEnum.Tyndall));

        // It is night again, so the firefly timer runs until the fireflies play.
        Assert.True(WaitFor(() => Effects.isEffectPlaying(EffectEnum.Firefly), 300));
        Assert.Contains("particles=", Do("ls Game/World/Garden/SceneEffects/FlyFires(Clone)"));
        // Day comes while they play: they still end on time.
        Do("click " + Settings + "TimeChangeButton", "wait 3");
        Assert.False(Garden.Instance.IsAtNight());
        // The group's own isPlaying flag is checked here, in addition to the controller's view
        // below.
        Assert.True(WaitFor(() => !firefly.isPlaying, 65));
        Assert.False(Effects.isEffectPlaying(EffectEnum.Firefly));
        // Tyndall's cool-down also runs out, returning it to the ready state.
        Assert.True(WaitFor(() => !tyndall.isColdDowning, 65));
    }

    [Fact]
    public void ADisabledSceneEffectsTimerStandsStill()
    {
        OpenWeatherPanel();
        // Clicking the Tyndall entry disables the effect.
        Do("click " + Panel + "Tyndall");
        FullScreen();
        Do("wait 10");
        var tyndall = Effects.sceneEffectGroup.Single(g => g.effectEnum == EffectEnum.Tyndall);
        // While the effect is disabled, its timer stays at 0 even in full screen.
        Assert.Equal(0f, tyndall.effectTimer);
        Assert.False(tyndall.isPlaying);

        // Enabling it again starts the count at once, so two seconds give more than 1.
        Do("click " + Panel + "Tyndall", "wait 2");
        Assert.True(tyndall.effectTimer > 1f);
    }

    [Fact]
    public void TheEffectOnceButtonPlaysOnlyWhileTheEffectIsEnabled()
    {
        OpenWeatherPanel();
        // With fireflies disabled first, Once plays nothing even after 3 s.
        Do("click " + Panel + "FireFly", "click " + Panel + "FireFlyOnce", "wait 3");
        Assert.False(Effects.isEffectPlaying(EffectEnum.Firefly));

        // Re-enabled, Once plays them as a one-off rather than continuously.
        Do("click " + Panel + "FireFly", "click " + Panel + "FireFlyOnce", "wait 3");
        Assert.True(Effects.isEffectPlaying(EffectEnum.Firefly));
        Assert.False(Effects.IsEffectContinuous(EffectEnum.Firefly));
        Assert.Contains("image=FireFlyOnce_On", Do("ls " + Panel + "FireFlyOnce"));

        // A second Once click stops them within a second.
        Do("click " + Panel + "FireFlyOnce", "wait 1");
        Assert.False(Effects.isEffectPlaying(EffectEnum.Firefly));

        // Focus lost during a fade hides the panel: a stop is still saved, and after a cut start
        // the icons shown again follow the live state.
        Do("click " + Panel + "FireFlyOnce", "wait 3", "click " + Panel + "FireFlyOnce", "mouse -10 -10", "click");
        // The second Once click stops the fade-in, and the click at -10, -10 lands off the window
        // and hides the panel. The saved entry must still say not playing.
        Assert.False(SaveManager.Instance.gameData.sceneEffectSaveData["Firefly"].isPlaying);
        // Starts the loop, loses focus again during the fade and reopens the panel. The button's
        // image must match whatever isEffectPlaying reports, On or Off.
        Do("click " + Settings + "WeatherButton", "click " + Panel + "FireFlyStartAndStop", "mouse -10 -10", "click", "wait 3",
            "click " + Settings + "WeatherButton");
        Assert.Contains("image=FireFlyStartAndStop_" + (Effects.isEffectPlaying(EffectEnum.Firefly) ? "On" : "Off"),
            Do("ls " + Panel + "FireFlyStartAndStop"));
    }
}
