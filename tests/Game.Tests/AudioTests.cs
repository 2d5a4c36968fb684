/*
 * Each test drives the running game with typed commands passed to Do, then checks the AudioManager
 * and WhiteNoiseManager singletons, the mixer's exposed floats and the text that "ls" prints for
 * UI objects. Helpers read the current track name, the first line of the audio object's listing
 * and the rounded volumes of the playing white-noise sources. Restart checks that slider values,
 * mute and white-noise choices come back on the next start. The settings page and the white-noise
 * panel are reached only by opening the wood box first, so the Open helpers must run before clicks
 * on those paths.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Music (tracks, playlist and single loop, volumes, mute) and the white-noise mixer, driven through
/// the settings page, the wood-box menu and the white-noise panel.
/// </summary>
public class AudioTests : GameTest
{
    /// <summary>
    /// Both prefixes end in a slash because a child name is appended to them directly.
    /// </summary>
    private const string Settings = "Game/Canvas/GameUI/SettingPage/";
    private const string Noise = "Game/Canvas/WhiteNoise/";

    private static AudioManager Audio => AudioManager.Instance;
    private static WhiteNoiseManager WhiteNoise => WhiteNoiseManager.Instance;

    private static float Mixer(string name)
    {
        // GetFloat returns false for a name the mixer does not expose, so a misspelt parameter
        // fails here instead of reading as 0.
        Assert.True(Audio.mixer.GetFloat(name, out float value));
        return value;
    }

    /// <summary>What the audio object plays: the music track first, then the sounds.</summary>
    private string Sounds() => Do("ls Game/Late").Split('\n')[0];

    /// <summary>
    /// The name comes from whichever bgmAudios entry currentBgmIndex points at, so it follows next,
    /// previous and playlist moves.
    /// </summary>
    private string Track() => Audio.bgmAudios[Audio.currentBgmIndex].audioName;

    /// <summary>
    /// Only playing sources count, and rounding to three places lets volumes such as 0.5 × 0.4
    /// compare exactly with 0.2f.
    /// </summary>
    private static float[] NoiseVolumes(string name) =>
        Audio.GetFadeLoopWhiteNoiseAudioSource(name).Where(s => s.isPlaying).Select(s => (float)System.Math.Round(s.volume, 3)).ToArray();

    /// <summary>
    /// The click opens the wood box, and turning the Setting toggle on shows the settings page
    /// whose children the tests click.
    /// </summary>
    private void OpenSettings() => Do("click Game/World/Garden/WoodBox", "set Game/Canvas/GameUI/Setting on");

    private void OpenWhiteNoise()
    {
        OpenSettings();
        // The settings page's MusicButton opens the white-noise panel that the Noise paths
        // address.
        Do("click " + Settings + "MusicButton");
    }

    [Fact]
    public void ATrackPlaysAtStartAndNextAndPreviousChangeIt()
    {
        // Two seconds give the start-up track time to begin playing.
        Do("wait 2");
        string first = Track();
        Assert.Contains("audio=" + first + " playing", Sounds());

        OpenSettings();
        Do("click " + Settings + "NextBgm");
        string second = Track();
        Assert.NotEqual(first, second);
        Assert.Contains("audio=" + second + " playing", Sounds());

        Do("click " + Settings + "PrevBgm");
        Assert.Equal(first, Track());
        Do("click " + Settings + "PrevBgm");
        Assert.Equal(second, Track());
    }

    [Fact]
    public void TheSingleLoopRepeatsATrackAndThePlaylistStartsTheNextWhenOneEnds()
    {
        OpenSettings();
        Assert.Contains("LoopBgm (960, 540): toggle=on", Do("ls " + Settings + "LoopBgm"));
        Do("click " + Settings + "NextBgm");
        string looped = Track();
        // Waiting twice the clip's length passes its end at least once, so an unchanged index
        // shows the single loop held.
        Do("wait " + (Audio.bgmAudios[Audio.currentBgmIndex].clip.length * 2));
        Assert.Equal(looped, Track());
        Assert.Contains("audio=" + looped + " playing", Sounds());

        Do("set " + Settings + "LoopBgm off");
        Assert.Equal(AudioManager.BgmLoopMode.PlaylistLoop, Audio.bgmLoopMode);
        Assert.Contains("image=UnLoop", Do("ls " + Settings + "LoopBgm"));
        int index = Audio.currentBgmIndex;
        Do("wait " + (Audio.bgmAudios[index].clip.length + 1));
        // The playlist wraps: with four tracks, index 3 moves to (3 + 1) % 4 = 0.
        Assert.Equal((index + 1) % Audio.bgmAudios.Length, Audio.currentBgmIndex);
        Assert.Contains("audio=" + Track() + " playing", Sounds());

        // A next entry with the same clip (as with a single track) plays it again.
        var clip = Audio.bgmAudios[Audio.currentBgmIndex].clip;
        // Giving the next entry the current clip tests that a change of entry restarts the sound
        // even when the clip is the same.
        Audio.bgmAudios[(Audio.currentBgmIndex + 1) % Audio.bgmAudios.Length].clip = clip;
        Assert.Contains("audio=" + clip.name + " playing", Do("wait " + (clip.length + 1), "ls Game/Late"));
    }

    [Fact]
    public void VolumeSlidersAndTheMuteButtonAreSavedAndRestored()
    {
        OpenSettings();
        Do("set " + Settings + "BGM 10", "set " + Settings + "SFX 2");
        // The mixer gets 6 dB for BGM slider 10 and −22.8 dB for SFX slider 2, compared to three
        // decimal places.
        Assert.Equal(6f, Mixer("BGMVolume"), 3);
        Assert.Equal(-22.8f, Mixer("SFXVolume"), 3);

        Do("click Game/Canvas/WoodBoxUI/Mute");
        Assert.True(Audio.isMute);
        // Mute lowers only the master to −80, so the BGM and SFX values read after the restart are
        // still the slider levels.
        Assert.Equal(-80f, Mixer("MasterVolume"));
        Assert.Contains("image=muteSprite", Do("ls Game/Canvas/WoodBoxUI/Mute"));

        Restart();

        Assert.Equal(6f, Mixer("BGMVolume"), 3);
        Assert.Equal(-22.8f, Mixer("SFXVolume"), 3);
        Assert.True(Audio.isMute);
        Assert.Equal(-80f, Mixer("MasterVolume"));
        OpenSettings();
        string page = Do("ls " + Settings + "BGM", "ls " + Settings + "SFX");
        Assert.Contains("BGM (960, 540): slider=10", page);
        Assert.Contains("SFX (960, 540): slider=2", page);
        Assert.Contains("image=muteSprite", Do("ls Game/Canvas/WoodBoxUI/Mute"));

        Do("click Game/Canvas/WoodBoxUI/Mute");
        Assert.False(Audio.isMute);
        Assert.Equal(0f, Mixer("MasterVolume"));
    }

    [Fact]
    public void TheLowEndOfAVolumeSliderFadesToSilence()
    {
        OpenSettings();
        Do("set " + Settings + "BGM 1");
        // Slider 1 gives −55 dB, the quietest level the test expects.
        Assert.Equal(-55f, Mixer("BGMVolume"), 3);
    }

    [Fact]
    public void WhiteNoiseTogglesSlidersAndSwitchMixTheClipsAndPlayingClipsComeBack()
    {
        OpenWhiteNoise();
        Do("set " + Noise + "WhiteNoise_Rain/Toggle on", "set " + Noise + "WhiteNoise_Fire/Toggle on", "wait 1");
        Assert.True(WhiteNoise.IsPlaying("WhiteNoise_Rain"));
        Assert.Contains("audio=WhiteNoise_Rain playing", Sounds());
        // A clip that has just been turned on plays its single source at volume 1.
        Assert.Equal(new[] { 1f }, NoiseVolumes("WhiteNoise_Rain"));

        Do("set " + Noise + "WhiteNoise_Rain/Volume 5");
        Assert.Equal(new[] { 0.5f }, NoiseVolumes("WhiteNoise_Rain"));
        Do("set " + Noise + "Master 4");
        // The master scales each clip's own level: rain 0.5 × 0.4 = 0.2, and fire, left at 1,
        // gives 0.4.
        Assert.Equal(new[] { 0.2f }, NoiseVolumes("WhiteNoise_Rain"));
        Assert.Equal(new[] { 0.4f }, NoiseVolumes("WhiteNoise_Fire"));

        // The enable switch (on in a new game) silences the clips without stopping them.
        Assert.Contains("image=ToggleWhiteNoiseButton_On", Do("ls " + Settings + "ToggleWhiteNoiseButton"));
        Do("click " + Settings + "ToggleWhiteNoiseButton");
        // The switch sets the volume to 0 while IsPlaying stays true.
        Assert.Equal(new[] { 0f }, NoiseVolumes("WhiteNoise_Rain"));
        Assert.True(WhiteNoise.IsPlaying("WhiteNoise_Rain"));
        Do("click " + Settings + "ToggleWhiteNoiseButton");
        Assert.Equal(new[] { 0.2f }, NoiseVolumes("WhiteNoise_Rain"));

        // Off fades the clip out and hands its sources back.
        Do("set " + Noise + "WhiteNoise_Fire/Toggle off");
        Assert.False(WhiteNoise.IsPlaying("WhiteNoise_Fire"));
        Do("wait 1");
        // After the one-second fade the manager holds no sources for the clip, so the lookup is
        // null.
        Assert.Null(Audio.GetFadeLoopWhiteNoiseAudioSource("WhiteNoise_Fire"));
        Assert.DoesNotContain("WhiteNoise_Fire", Sounds());

        Restart();

        Assert.True(WhiteNoise.IsPlaying("WhiteNoise_Rain"));
        Assert.False(WhiteNoise.IsPlaying("WhiteNoise_Fire"));
        // The restored volume is again 0.5 × 0.4, so both the clip slider and the master were
        // reloaded.
        Assert.Equal(new[] { 0.2f }, NoiseVolumes("WhiteNoise_Rain"));
        OpenWhiteNoise();
        string panel = Do("ls Game/Canvas/WhiteNoise");
        Assert.Contains("Toggle (960, 540): toggle=on", panel);
        Assert.Contains("Volume (960, 540): slider=5", panel);
        Assert.Contains("Master (960, 540): slider=4", panel);
    }

    [Fact]
    public void AWhiteNoiseClipLoopsPastItsLength()
    {
        OpenWhiteNoise();
        Do("set " + Noise + "WhiteNoise_Rain/Toggle on");
        // Off and on again inside the crossfade before the clip's end: the old loop plays no source it gave back.
        Do("wait " + (Audio.GetSFXAudio("WhiteNoise_Rain").clip.length - 4), "set " + Noise + "WhiteNoise_Rain/Toggle off",
            "set " + Noise + "WhiteNoise_Rain/Toggle on", "wait 1");
        // The captured log must not contain a warning about playing a disabled audio source.
        Assert.DoesNotContain("disabled audio source", Log.ToString());
        // Waiting ten seconds past the clip's length checks that the loop carries on after the
        // clip ends.
        Do("wait " + (Audio.GetSFXAudio("WhiteNoise_Rain").clip.length + 10));
        Assert.True(WhiteNoise.IsPlaying("WhiteNoise_Rain"));
        Assert.Contains("audio=WhiteNoise_Rain playing", Sounds());
    }

    [Fact]
    public void MuteSilencesTheWhiteNoiseAndUnmuteBringsBackThePanelsMasterVolume()
    {
        OpenWhiteNoise();
        Do("set " + Noise + "WhiteNoise_Rain/Toggle on", "set " + Noise + "Master 6", "wait 1");
        Do("click Game/Canvas/WoodBoxUI/Mute");
        Assert.Equal(new[] { 0f }, NoiseVolumes("WhiteNoise_Rain"));

        Do("click Game/Canvas/WoodBoxUI/Mute");
        // Unmuting restores master 6 times rain's own level of 1, giving 0.6.
        Assert.Equal(new[] { 0.6f }, NoiseVolumes("WhiteNoise_Rain"));
    }
}
