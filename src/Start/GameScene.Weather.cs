/*
 * Builds the audio, the weather, the scene light effects and the white noise in code. BuildWeather
 * first puts an AudioManager on late with a three-group mixer, two looping music tracks, one entry
 * per SoundNames name and looping white-noise sounds. It then makes the garden's
 * SceneEffectController and fills sceneEffectData, then the weather controller with its particles,
 * the rain watering and the weather panel. Last come the white-noise panel and manager, which
 * share the same mixer. SceneEffects, Particles, Sound and WeatherPanel are the builders it calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Z.UI;

/// <summary>
/// Weather (rain, leaf and snow particles, the rain watering, the weather panel), the scene effects
/// (firefly and Tyndall groups), the audio (mixer, music tracks, every sound the code plays) and the
/// white noise with its panel.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// The scene effects each scene plays (SceneEffectData with the firefly and Tyndall prefabs):
    /// BuildWeather fills this before BuildData makes the gardens.
    /// </summary>
    private static SceneEffectData[] sceneEffectData;

    /// <summary>Every sound name the code plays (AudioManager throws on a name it does not hold).</summary>
    private static readonly string[] SoundNames =
    {
        "1LevelMoundUp", "2LevelMoundUp", "3LevelMoundUp", "4LevelMoundUp", "AudioSetting", "BreakMound", "ClickMound",
        "ClickMushroom_Big", "DoorClose", "DoorFullOpen", "DoorHalfOpen", "EggOrnamentBtn", "EggRotate", "EnterMushroom",
        "EnterWaterBottle", "Error2", "FrogInteractEnter", "FrogInteractEnter2", "GardenEnterDoor", "GardenGetCoin",
        "GardenOpenDoor", "GenerateCoins", "GetCatalogMushroom", "GrabMushroom_Big", "HoldBuyEggButton",
        "HoldGrabMushroom", "LackWater", "LightBoardClose", "LightBoardOpen", "LightBoardTwinkle", "MushroomGetWater",
        "MushroomGrowUp", "MushroomInteractSound", "OvenClose", "OvenOpen", "PlaceMushroom", "PlaceMushroom_Big",
        "PlaceOrnament", "RadioNoise", "SelectOrnament", "SettingButton", "SunumbrellaClose", "SunumbrellaOpen",
        "SunumbrellaTelescopic", "TentClose", "TentOpen", "Top", "TouchMushroom_Big", "TubClose", "TubOpen",
        "TubWaterLoop", "UINewDisappear", "UIOrnamentSelect", "UIPage", "UIPurchase", "WallPaper", "WashMachineClose",
        "WashMachineOpen", "eggLevel1", "eggLevel2", "eggLevel3", "eggLevel4", "getCoin", "grabMushroomButton", "ClownBall",
    };

    /// <summary>
    /// These names serve as sfx entries, panel rows and the manager's clip names, so each row's
    /// audioName matches a sound the AudioManager holds.
    /// </summary>
    private static readonly string[] WhiteNoiseNames = { "WhiteNoise_Rain", "WhiteNoise_Fire" };

    /// <summary>
    /// This needs late, garden, canvas and prefabs to exist already, and it must run before
    /// BuildData reads sceneEffectData.
    /// </summary>
    private static void BuildWeather()
    {
        // The one mixer goes to both the AudioManager and the WhiteNoiseManager. Clips last 1 s,
        // except RadioNoise and TubWaterLoop at 5 s. The music tracks run 20 and 30 s and the
        // white noise 60 s, all three looping.
        var mixer = new AudioMixer("BGM", "SFX", "WhiteNoise");
        // The radio and the tub loop their sound with 2.5 s crossfades: their clips outlast the fade.
        Set(late.AddComponent<AudioManager>(), ("mixer", mixer),
            ("bgmAudios", new[] { Sound("Track1", 20f, true), Sound("Track2", 30f, true) }),
            ("sfxAudios", SoundNames.Select(name => Sound(name, name == "RadioNoise" || name == "TubWaterLoop" ? 5f : 1f))
                .Concat(WhiteNoiseNames.Select(name => Sound(name, 60f, true))).ToArray()));

        var effects = Child(garden.gameObject, "SceneEffects");
        var sceneEffects = effects.AddComponent<SceneEffectController>();
        // Of the two groups, only the firefly one is marked night only.
        Set(sceneEffects, ("effectsParent", effects.transform), ("sceneEffectGroup", new List<SceneEffectGroup>
        {
            new SceneEffectGroup { effectEnum = EffectEnum.Firefly, isOnlyPlayAtNight = true },
            new SceneEffectGroup { effectEnum = EffectEnum.Tyndall },
        }));
        garden.SceneEffectController = sceneEffects;
        // The prefabs made here are kept for BuildData, which builds the gardens from them.
        sceneEffectData = SceneEffects();

        var weather = Child(late, "Weather");
        var controller = weather.AddComponent<WeatherEffectController>();
        foreach (var type in new[] { EffectEnum.Rain, EffectEnum.Leaf, EffectEnum.Snow })
        {
            // Each particle object is named after its enum value, Rain, Leaf or Snow. All three
            // effects join the random pool.
            var particles = Particles(weather, type.ToString());
            controller.weatherEffects.Add(new WeatherEffectController.WeatherEffectData
            {
                weatherType = type, particleSystem = particles, isInRandomPool = true,
            });
        }

        // The rain watering sits on the Weather object with no fields set here.
        weather.AddComponent<RainWateringController>();
        controller.WeatherCanvas = WeatherPanel();

        var whiteNoisePanel = UI(canvas, "WhiteNoise");
        var items = WhiteNoiseNames.Select(name =>
        {
            var row = UI(whiteNoisePanel, name);
            Parts(row, "Toggle_Toggle", "Volume_Slider");
            var volume = Get<Slider>(row, "Volume");
            // Each row volume runs from 0 to 10 and starts at full volume. The toggle search
            // includes inactive children.
            volume.maxValue = 10f;
            volume.value = 10f;
            return new WhiteNoiseUIController.WhiteNoiseItem
            {
                audioName = name, toggle = row.GetComponentInChildren<Toggle>(true), volumeSlider = volume,
            };
        }).ToArray();
        Parts(whiteNoisePanel, "Master_Slider");
        var master = Get<Slider>(whiteNoisePanel, "Master");
        master.maxValue = 10f;
        // The master slider uses the same 0 to 10 range, starting at 10.
        master.value = 10f;
        var whiteNoiseUI = whiteNoisePanel.AddComponent<WhiteNoiseUIController>();
        whiteNoiseUI.whiteNoiseItems = items;
        whiteNoiseUI.masterVolumeSlider = master;
        // The manager gets its own 60 s clips under the white-noise names, separate from the
        // AudioManager's entries.
        Set(Child(late, "WhiteNoiseManager").AddComponent<WhiteNoiseManager>(), ("mixer", mixer),
            ("whiteNoiseUIController", whiteNoiseUI),
            ("whiteNoiseAudios", WhiteNoiseNames.Select(name => BlankClip(name, 60f)).ToArray()));
    }

    /// <summary>
    /// The scenes' light effects: the fireflies (night only), a Tyndall beam and the Tyndall circle, each
    /// a prefab that Garden.ChangeScene places under the scene effects.
    /// </summary>
    private static SceneEffectData[] SceneEffects()
    {
        var fireflies = Child(prefabs, "FlyFires");
        var flyFires = fireflies.AddComponent<FlyFires>();
        flyFires.effectEnum = EffectEnum.Firefly;
        // The firefly particles wait to be played, because Particles turns play on awake off.
        flyFires.fireflyParticles = Particles(fireflies, "Particles");

        var beam = Child(prefabs, "Tyndall", typeof(SpriteRenderer));
        // The beam's renderer starts fully transparent, and its sprite is passed separately as
        // tyndallSprite.
        beam.GetComponent<SpriteRenderer>().color = Color.clear;
        var tyndall = beam.AddComponent<Tyndall>();
        Set(tyndall, ("effectEnum", EffectEnum.Tyndall), ("tyndallSprite", BlankSprite("Tyndall", 256, 1024)),
            ("moveSpeed", 0.1f), ("moveRange", 1f), ("minShowDuration", 2f), ("maxShowDuration", 4f));

        var circle = Child(prefabs, "TyndallCircle");
        var tyndallCircle = circle.AddComponent<TyndallCircle>();
        tyndallCircle.effectEnum = EffectEnum.Tyndall;
        // The circle is also tagged Tyndall, so both Tyndall entries share one enum value.
        tyndallCircle.tyndallCircleParticles = Particles(circle, "Particles");

        SceneEffectData Data(GameObject prefab, Vector2 position, bool night)
        {
            // Each call creates a new ScriptableObject instance named after its prefab.
            var data = ScriptableObject.CreateInstance<SceneEffectData>();
            data.name = prefab.name;
            data.effectPrefab = prefab;
            data.localPosition = position;
            data.isOnlyPlayAtNight = night;
            return data;
        }

        return new[]
        {
            Data(fireflies, new Vector2(0f, 1f), true), Data(beam, new Vector2(-3f, 4f), false),
            Data(circle, new Vector2(-3f, 2f), false),
        };
    }

    /// <summary>A particle system under parent that waits to be played (play on awake off).</summary>
    private static ParticleSystem Particles(GameObject parent, string name, params System.Type[] components)
    {
        // The components are forwarded to Child for the new object.
        var particles = Child(parent, name, components).AddComponent<ParticleSystem>();
        var main = particles.main;
        // MainModule is a struct, but its setters write through to the particle system, so setting
        // it on this local copy takes effect.
        main.playOnAwake = false;
        return particles;
    }

    /// <summary>A sound entry: a blank clip of the given length under its name.</summary>
    private static Audio Sound(string name, float seconds, bool loop = false) =>
        new Audio { audioName = name, clip = BlankClip(name, seconds), volume = 1f, pitch = 1f, isLoop = loop };

    /// <summary>The weather panel: a row per weather and the firefly and Tyndall buttons; it hides itself in Awake.</summary>
    private static WeatherUIController WeatherPanel()
    {
        var panel = UI(canvas, "WeatherPanel");
        var rows = new[] { "Rain", "Leaf", "Snow" }.Select(weather =>
        {
            // Each row gets its own UIReferenceComponent, returned for WeatherUIController.
            var row = UI(panel, weather, typeof(UIReferenceComponent));
            Parts(row, weather + "_Icon_Button", weather + "_OnceButton_Button", weather + "_StartAndStopButton_Button",
                weather + "_RandomValueButton_Button", weather + "_Slider_Slider", weather + "_Text_TextMeshProUGUI");
            // Every button in the row gets toggle sprites, including buttons on inactive children.
            foreach (var button in row.GetComponentsInChildren<Button>(true)) ToggleSprites(button.gameObject);
            var slider = row.GetComponentInChildren<Slider>(true);
            slider.maxValue = 10f;
            // The weather slider runs from 1 to 10.
            slider.minValue = 1f;
            return row.GetComponent<UIReferenceComponent>();
        }).ToArray();
        // Each call registers one panel-level button part and fetches it at once.
        Button EffectButton(string name)
        {
            Parts(panel, name + "_Button");
            var button = Get<Button>(panel, name);
            ToggleSprites(button.gameObject);
            return button;
        }

        var ui = panel.AddComponent<WeatherUIController>();
        // The rows come in Rain, Leaf, Snow order, so indices 0 to 2 match rain_ui, leaf_ui and
        // snow_ui.
        Set(ui, ("rain_ui", rows[0]), ("leaf_ui", rows[1]), ("snow_ui", rows[2]),
            ("FireFlyBtn", EffectButton("FireFly")), ("FireFlyOnceBtn", EffectButton("FireFlyOnce")),
            ("FireFlyStartAndStopBtn", EffectButton("FireFlyStartAndStop")), ("TyndallEffectBtn", EffectButton("Tyndall")),
            ("TyndallEffectOnceBtn", EffectButton("TyndallOnce")),
            ("TyndallEffectStartAndStopBtn", EffectButton("TyndallStartAndStop")));
        return ui;
    }
}
