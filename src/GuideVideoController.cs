/*
 * Cycles through guide video clips in a loop, playing each clip on repeat and pushing its
 * localized description to the UI controller. ToggleVideoCanvas opens the canvas and starts the
 * current clip, or closes it and stops playback. Losing focus or disabling this component hides
 * the canvas.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class GuideVideoController : MonoBehaviour
{
    [Serializable]
    public struct GuideVideo
    {
        /// <summary>
        /// A localization key passed to GetLocalization, not display text.
        /// </summary>
        public uint videoDescription;
        public VideoClip videoClip;
    }

    public VideoPlayer videoPlayer;
    public GuideVideo[] guideVideos; 
    private int currentVideoIndex = 0;
    
    public GuideVideoUIController guideVideoUIController;
    public void PlayNextVideo()
    {
        // Wraps around; with 3 clips, index 2 goes to 0.
        currentVideoIndex = (currentVideoIndex + 1) % guideVideos.Length;
        PlayVideo(currentVideoIndex);
    }

    public void PlayPreviousVideo()
    {
        // Adding Length keeps the value non-negative; with 3 clips, index 0 gives (0 - 1 + 3) % 3
        // = 2.
        currentVideoIndex = (currentVideoIndex - 1 + guideVideos.Length) % guideVideos.Length;
        PlayVideo(currentVideoIndex);
    }

    private void PlayVideo(int index)
    {
        if (videoPlayer != null && index >= 0 && index < guideVideos.Length)
        {
            videoPlayer.clip = guideVideos[index].videoClip;
            videoPlayer.isLooping = true;
            videoPlayer.Play();
            LogManager.Log("播放视频:" + index);
            guideVideoUIController?.UpdateVideoDescription(MonoSingleton<GameManager>.Instance.localizationMgr.GetLocalization(guideVideos[index].videoDescription));
        }
    }

    public void ToggleVideoCanvas()
    {
        if (guideVideoUIController != null)
        {
            // Visibility is read from the canvas itself; a missing canvas counts as hidden, so
            // toggling tries to show it.
            bool isShowing = guideVideoUIController.VideoCanvas != null && guideVideoUIController.VideoCanvas.activeSelf;
            guideVideoUIController.ToggleVideoCanvas(!isShowing);
            if (!isShowing)
            {
                PlayVideo(currentVideoIndex);
            }
            else
            {
                videoPlayer.Stop();
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Only losing focus hides the canvas, and playback is not stopped here.
        if (focus) return;
        guideVideoUIController?.ToggleVideoCanvas(false);
    }

    private void OnDisable()
    {
        guideVideoUIController?.ToggleVideoCanvas(false);
    }
}
