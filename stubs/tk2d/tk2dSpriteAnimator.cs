// Stand-in for the 2D Toolkit (tk2d) sprite animator, its clips and animation libraries, written for this project's build.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    /// <summary>
    /// A frame carries only its sprite id, while tk2d frames also name their sprite collection and
    /// can trigger events, so ShowFrame can only hand this id to the sprite's SetSprite.
    /// </summary>
    public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    /// <summary>
    /// Only four wrap modes are defined here; the tk2d clip also has LoopSection, RandomFrame and
    /// RandomLoop, so clips set to those cannot be expressed.
    /// </summary>
    public enum WrapMode
    {
        Loop,
        Once,
        PingPong,
        Single,
    }

    public string name = "";
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30.0f;
    public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>A library of clips, looked up by name.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        foreach (tk2dSpriteAnimationClip clip in clips)
            if (clip != null && clip.name == name)
                return clip;
        return null;
    }
}

/// <summary>
/// Plays clips on the sprite of its object, frame by frame in Update. A clip that does not loop ends when
/// its duration has passed: the animator stops and AnimationCompleted is raised.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] private tk2dSpriteAnimation library;
    [SerializeField] private int defaultClipId = 0;
    public bool playAutomatically = false;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    private tk2dSpriteAnimationClip currentClip;
    private float clipTime;
    private bool playing;

    public tk2dSpriteAnimationClip DefaultClip
    {
        get
        {
            if (library == null || defaultClipId < 0 || defaultClipId >= library.clips.Length)
                return null;
            return library.clips[defaultClipId];
        }
    }

    /// <summary>Plays the current clip, or the default clip when none has played yet.</summary>
    public void Play()
    {
        Play(currentClip ?? DefaultClip);
    }

    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = library != null ? library.GetClipByName(name) : null;
        if (clip == null)
        {
            Debug.LogError("Unable to find clip named '" + name + "' in library");
            return;
        }
        Play(clip);
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null)
            return;
        currentClip = clip;
        clipTime = 0.0f;
        playing = true;
        ShowFrame(0);
    }

    private void Start()
    {
        if (playAutomatically)
            Play(DefaultClip);
    }

    private void Update()
    {
        if (!playing || currentClip == null || currentClip.frames.Length == 0 || currentClip.fps <= 0)
            return;
        clipTime += Time.deltaTime;
        int frameCount = currentClip.frames.Length;
        int frame = (int)(clipTime * currentClip.fps);
        bool once = currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once
            || currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single;
        if (once)
        {
            if (frame >= frameCount)
            {
                ShowFrame(frameCount - 1);
                playing = false;
                if (AnimationCompleted != null)
                    AnimationCompleted(this, currentClip);
                return;
            }
            ShowFrame(frame);
        }
        else if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong && frameCount > 1)
        {
            int period = frameCount * 2 - 2;
            int f = frame % period;
            ShowFrame(f < frameCount ? f : period - f);
        }
        else
        {
            ShowFrame(frame % frameCount);
        }
    }

    private void ShowFrame(int index)
    {
        if (currentClip == null || index < 0 || index >= currentClip.frames.Length || currentClip.frames[index] == null)
            return;
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
            sprite.SetSprite(currentClip.frames[index].spriteId);
    }
}
