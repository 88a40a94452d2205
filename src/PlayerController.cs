/*
 * Moves the player each FixedUpdate by setting Rigidbody2D velocity and adding forces. It reads
 * the contact flags in info, which OnDown, OnLeft and OnRight set, and the horizontal input from
 * OnMove messages. On the ground the player runs or brakes; in the air it steers, slides down
 * walls or falls, and state and facing are reported through info. OnJump picks a ground, wall or
 * double jump, and enemy contact sends OnPlayerDied unless god is on or shield absorbs it.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerController : PlayerBehaviour
{
    private Rigidbody2D rb2D;

    public bool god;
    public bool shield;
    public float velocityRun;
    public float velocityJump;
    public float velocityWallJumpX;
    public float velocityWallJumpY;
    public float velocitySlice;

    public float runAcceleration = 50f;
    public float flyAcceleration = 10f;
    public float flyAccelerationDelay = 0.15f;

    public bool secondJump;
    /// <summary>
    /// Turned off for flyAccelerationDelay after a wall jump, so the jump's sideways push is
    /// neither clamped nor steered against.
    /// </summary>
    private bool allowFlyAcceleration = true;

    public float dump = 0.92f;

    /// <summary>
    /// Input held before the latest press, restored when that press is released.
    /// </summary>
    public int lastInput = 0;
    private IEnumerator downDelay;

    void Start()
    {
        Messenger.RegisterAll(this);
        rb2D = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        Vector2 nextVelocity = rb2D.velocity;

        if (info.down)
        {
            if (info.lowLevelInput != 0)
            {
                nextVelocity.x = rb2D.velocity.x;
                info.ChangeState(PlayerState.Running);
            }
            else
            {
                // With no input, speed falls by dump each physics step; at 0.92, 10 becomes 9.2.
                nextVelocity.x = rb2D.velocity.x * dump;

                // Standing is set once speed drops under 1, or at once on landing from a fall.
                if (Math.Abs(nextVelocity.x) < 1 || info.state == PlayerState.Falling)
                {
                    info.ChangeState(PlayerState.Standing);
                }
            }

            if (nextVelocity.x > velocityRun)
            {
                nextVelocity.x = velocityRun;
            }
            if (nextVelocity.x < -velocityRun)
            {
                nextVelocity.x = -velocityRun;
            }

            // The force acts in the coming physics step, so the clamp above limits only the
            // velocity it starts from.
            if (info.lowLevelInput == 1)
            {
                rb2D.AddForce(new Vector2(runAcceleration, 0));
            }

            if (info.lowLevelInput == -1)
            {
                rb2D.AddForce(new Vector2(-runAcceleration, 0));
            }
        }
        else
        {
            nextVelocity.x = rb2D.velocity.x;

            if (allowFlyAcceleration)
            {
                if (nextVelocity.x > velocityRun)
                {
                    nextVelocity.x = velocityRun;
                }
                if (nextVelocity.x < -velocityRun)
                {
                    nextVelocity.x = -velocityRun;
                }

                if (info.state != PlayerState.Sliding)
                {
                    if (info.lowLevelInput == 1)
                    {
                        rb2D.AddForce(new Vector2(flyAcceleration, 0));
                    }

                    if (info.lowLevelInput == -1)
                    {
                        rb2D.AddForce(new Vector2(-flyAcceleration, 0));
                    }
                }
            }

            if (rb2D.velocity.y < -0.001f)
            {
                // Sliding needs wall contact on the side the player faces, and the fall speed is
                // then held at velocitySlice.
                if (
                    (info.right && info.direction == 1) ||
                    (info.left && info.direction == -1)
                )
                {
                    nextVelocity.y = -velocitySlice;
                    info.ChangeState(PlayerState.Sliding);
                }
                else
                {
                    nextVelocity.y = rb2D.velocity.y;
                    // When falling away from a wall, facing follows the held input.
                    info.ChangeDirection(info.lowLevelInput);
                    info.ChangeState(PlayerState.Falling);
                }
            }
        }

        int nextDirection = 0;

        if (nextVelocity.x > 0.05f)
            nextDirection = 1;
        if (nextVelocity.x < -0.05f)
            nextDirection = -1;

        info.ChangeDirection(nextDirection);

        rb2D.velocity = nextVelocity;
        info.velocity = nextVelocity;
    }

    IEnumerator FlyAccelerationDelay(float delay)
    {
        allowFlyAcceleration = false;
        yield return new WaitForSeconds(delay);
        allowFlyAcceleration = true;
    }

    [Messenger.Handler("OnMove", false)]
    void OnMove(int side)
    {
        // Hold right (1), then press left: lastInput becomes 1 and input -1. Releasing left
        // restores 1 and clears lastInput, and the next release gives 0.
        if (side == 0)
        {
            if (lastInput == 0)
            {
                info.lowLevelInput = 0;
            }
            else {
                info.lowLevelInput = lastInput;
                lastInput = 0;
            }
        }
        else
        {
            lastInput = info.lowLevelInput;
            info.lowLevelInput = side;
        }
    }

    [Messenger.Handler("OnJump", false)]
    void OnJump()
    {
        StartCoroutine(Jump());
    }

    IEnumerator Jump()
    {
        // Waiting until after the next physics step means the jump reads the contact flags from
        // that step.
        yield return new WaitForFixedUpdate();
        // Ground comes before the left wall, the left wall before the right, and a double jump
        // last.
        if (info.down)
        {
            rb2D.velocity = new Vector2(rb2D.velocity.x, velocityJump);
            info.ChangeState(PlayerState.Jumping);
            info.down = false;
        }
        else if (info.left)
        {
            // A left-wall jump pushes right, away from the wall; clearing left stops a second tap
            // repeating it until contact is reported again.
            rb2D.velocity = new Vector2(velocityWallJumpX, velocityWallJumpY);
            StartCoroutine(FlyAccelerationDelay(flyAccelerationDelay));
            info.ChangeDirection(1, true);
            info.ChangeState(PlayerState.WallJumping);
            info.left = false;
        }
        else if (info.right)
        {
            rb2D.velocity = new Vector2(-velocityWallJumpX, velocityWallJumpY);
            StartCoroutine(FlyAccelerationDelay(flyAccelerationDelay));
            info.ChangeDirection(-1, true);
            info.ChangeState(PlayerState.WallJumping);
            info.right = false;
        }
        else if (!secondJump)
        {
            secondJump = true;
            info.ChangeState(PlayerState.SecondJumping);
            // The double jump reuses velocityWallJumpY as its vertical speed.
            rb2D.velocity = new Vector2(rb2D.velocity.x, velocityWallJumpY);
        }
    }

    public void OnDown(bool down)
    {
        if (!down)
        {
            // Leaving the ground keeps down true for 0.1 s, so a jump just after running off a
            // ledge still counts as a ground jump.
            downDelay = DownDelay(0.1f);
            StartCoroutine(downDelay);
        }
        else
        {
            // Landing within the delay cancels it, so down stays true.
            if (downDelay != null)
                StopCoroutine(downDelay);
            info.down = true;
        }

        if (down)
        {
            // Touching ground, or a wall through OnRight and OnLeft, makes the double jump
            // available again.
            secondJump = false;
        }

    }

    IEnumerator DownDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        info.down = false;
    }

    public void OnRight(bool right)
    {
        info.right = right;
        if (right)
        {
            secondJump = false;
        }
    }

    public void OnLeft(bool left)
    {
        info.left = left;
        if (left)
        {
            secondJump = false;
        }
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (god)
            return;

        if (LayerMask.LayerToName(coll.gameObject.layer) == "Enemy")
        {
            // The shield absorbs one enemy hit and is then used up.
            if (shield)
            {
                shield = false;
                return;
            }
            Messenger.Invoke("OnPlayerDied");
        }
    }

    public void OnParticleCollision(GameObject other)
    {
        if (god)
            return;

        if (LayerMask.LayerToName(other.layer) == "Enemy")
        {
            if (shield)
            {
                shield = false;
                return;
            }
            Messenger.Invoke("OnPlayerDied");
        }
    }

    public void Reset()
    {
        // Clears motion, input and contact flags, but leaves secondJump and lastInput unchanged.
        rb2D.velocity = Vector2.zero;
        info.velocity = Vector2.zero;
        info.lowLevelInput = 0;
        info.down = info.left = info.right = false;
    }

}
