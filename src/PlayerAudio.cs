/*
 * Plays player sounds: footsteps on the Spine animation's Step events, a jump sound for every kind
 * of jump, and a looping slide sound while sliding. All playback is skipped when
 * GameManager.GetSound is off, and pausing or dying stops the slide loop.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{

    public PlayerController controller;
    public SkeletonAnimation animation;
    public AudioSource step;
    public AudioSource jump;
    public AudioSource slide;

    void Awake()
    {
        Messenger.RegisterAll(this);
    }

    void Start()
    {
        animation.state.Event += StateOnEvent;
        controller.info.onStateChanged += OnStateChanged;
    }

    void StateOnEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (!GameManager.GetSound())
            return;

        if (e.Data.Name == "Step")
        {
            step.Play();
        }
    }

    void OnStateChanged(PlayerState last, PlayerState next)
    {
        // Every state change ends the slide loop, with sound on or off; only Sliding starts it again.
        slide.Stop();
        if (!GameManager.GetSound())
            return;

        switch (next)
        {
            case PlayerState.Standing:
                // A landing from a fall gets one step sound.
                if (last == PlayerState.Falling)
                {
                    step.Play();
                }
                break;
            case PlayerState.Falling:
                break;
            case PlayerState.Jumping:
                jump.Play();
                break;
            case PlayerState.WallJumping:
                jump.Play();
                break;
            case PlayerState.SecondJumping:
                jump.Play();
                break;
            case PlayerState.Sliding:
                slide.Play();
                break;
            case PlayerState.Running:
                break;
        }
    }

    /// <summary>
    /// Both messages stop the slide loop, which is otherwise only stopped by a state change.
    /// </summary>
    [Messenger.Handler("OnPaused", false)]
    [Messenger.Handler("OnPlayerDied", false)]
    public void OnPlayerDied()
    {
        slide.Stop();
    }
}
