/*
 * Drives the player's Spine animation and effect particles from the PlayerController's state and
 * direction events, which are subscribed in Start. Each new state sets an animation on track 0.
 * Landing from a fall, wall jumps and double jumps also play a particle burst, and direction flips
 * the sprite through the x scale.
 */
using Spine.Unity;
using Spine;
using UnityEngine;

[RequireComponent(typeof(SkeletonAnimation))]
public class PlayerAnimation : MonoBehaviour {

    public PlayerController controller;
    public ParticleSystem groundParticle;
    public ParticleSystem wallParticle;
    public ParticleSystem airParticle;

    private SkeletonAnimation anim;


    void Awake()
    {
        Messenger.RegisterAll(this);
        anim = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        controller.info.onStateChanged += OnStateChanged;
        controller.info.onDirectionChanged += OnDirectionChanged;
    }

    void OnStateChanged(PlayerState last, PlayerState next)
    {
        switch (next)
        {
            case PlayerState.Standing:
                // Only a landing from Falling gets the ground particles, not a change from
                // Running.
                if (last == PlayerState.Falling)
                {
                    groundParticle.Play();
                }
                anim.state.SetAnimation(0, "StopRun", false);
                // StopRun plays once, then Edle is queued to loop after a 0.25 s delay.
                anim.state.AddAnimation(0, "Edle", true, 0.25f);
                break;
            case PlayerState.Falling:
                anim.state.SetAnimation(0, "Fall", true);
                break;
            case PlayerState.Jumping:
                // A jump with horizontal speed above 1 or a held direction uses the SecondJump
                // animation; a standing jump uses Jump.
                if (Mathf.Abs(controller.info.velocity.x) > 1
                    || Mathf.Abs(controller.info.lowLevelInput) > 0)
                {
                    anim.state.SetAnimation(0, "SecondJump", false);
                }
                else
                {
                    anim.state.SetAnimation(0, "Jump", false);
                }
                break;
            case PlayerState.WallJumping:
                wallParticle.Play();
                anim.state.SetAnimation(0, "WallJump", false);
                break;
            case PlayerState.SecondJumping:
                airParticle.Play();
                if (Mathf.Abs(controller.info.velocity.x) > 1
                    || Mathf.Abs(controller.info.lowLevelInput) > 0)
                {
                    anim.state.SetAnimation(0, "SecondJump", false);
                }

                else
                {
                    anim.state.SetAnimation(0, "Jump", false);
                }
                break;
            case PlayerState.Sliding:
                anim.state.SetAnimation(0, "Slide", true);
                break;
            case PlayerState.Running:
                if (last == PlayerState.Falling)
                {
                    groundParticle.Play();
                }
                anim.state.SetAnimation(0, "Run", true);
                break;
        }
    }

    void OnDirectionChanged(int direction)
    {
        // A direction of -1 mirrors the skeleton horizontally, while y and z scale are kept.
        transform.localScale = new Vector3(direction, transform.localScale.y, transform.localScale.z);
    }
}
