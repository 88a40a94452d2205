/*
 * Tests the hero's movement states and their animation and audio, plus the PlayerInfo change
 * events. Messenger.RegisterAll hooks this instance's handler, so every OnPlayerDied broadcast is
 * counted in died. Started spawns the hero and runs one Engine.Step before any input. Jump sends
 * OnJump through Messenger and steps once. OnDown, OnLeft and OnRight set the ground and wall
 * contacts that the state logic reads, which lets each test place the hero without building a
 * level.
 */
using Spine.Unity;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Counts OnPlayerDied messages; each test gets a new instance, so the count starts at 0.
    /// </summary>
    int died;

    public PlayerTests()
    {
        Engine.Clear();
        // Sound starts on here, so only the audio test's last part runs with it off.
        GameManager.data.Sound = true;
        Messenger.RegisterAll(this);
    }

    [Messenger.Handler("OnPlayerDied", false)]
    void OnPlayerDied()
    {
        died++;
    }

    static PlayerController Started()
    {
        PlayerController hero = Program.Hero(new Vector3());
        Engine.Step(1);
        return hero;
    }

    static void Jump()
    {
        Messenger.Invoke("OnJump");
        Engine.Step(1);
    }

    [Fact]
    public void RunningAcceleratesClampsDampsAndRestoresTheEarlierInput()
    {
        PlayerController hero = Started();
        // Grounding the hero first makes OnMove 1 lead to Running rather than Falling.
        hero.OnDown(true);
        Messenger.Invoke("OnMove", 1);
        // Thirty steps let acceleration reach the clamp, where x velocity equals velocityRun
        // exactly.
        Engine.Step(30);
        Assert.Equal(PlayerState.Running, hero.info.state);
        Assert.Equal(hero.velocityRun, hero.info.velocity.x);

        // With input 0, damping brings the hero to Standing within thirty steps.
        Messenger.Invoke("OnMove", 0);
        Engine.Step(30);
        Assert.Equal(PlayerState.Standing, hero.info.state);

        // lowLevelInput remembers earlier held directions. After 1 and then -1, releasing with 0
        // falls back to 1 rather than to 0.
        Messenger.Invoke("OnMove", 1);
        Messenger.Invoke("OnMove", -1);
        Messenger.Invoke("OnMove", 0);
        Assert.Equal(1, hero.info.lowLevelInput);
    }

    [Fact]
    public void JumpsFromGroundEdgeWallAndOnceInTheAir()
    {
        PlayerController hero = Started();
        Rigidbody2D body = hero.GetComponent<Rigidbody2D>();
        hero.OnDown(true);
        Jump();
        Assert.Equal(PlayerState.Jumping, hero.info.state);
        // A ground jump sets y velocity to exactly velocityJump.
        Assert.Equal(hero.velocityJump, body.velocity.y);

        // Just past an edge it is still a ground jump.
        hero.OnDown(true);
        Engine.Step(1);
        hero.OnDown(false);
        Engine.Step(3);
        Jump();
        Assert.Equal(hero.velocityJump, body.velocity.y);
        // The first air jump gives SecondJumping. A third jump must not give the wall-jump y
        // velocity.
        Jump();
        Assert.Equal(PlayerState.SecondJumping, hero.info.state);
        Jump();
        Assert.True(body.velocity.y < hero.velocityWallJumpY);

        // Facing left against a left wall, a jump pushes off: x velocity becomes velocityWallJumpX
        // and direction flips to 1.
        hero.info.ChangeDirection(-1);
        hero.OnLeft(true);
        Jump();
        Assert.Equal(PlayerState.WallJumping, hero.info.state);
        Assert.Equal(hero.velocityWallJumpX, body.velocity.x);
        Assert.Equal(1, hero.info.direction);
        // After a wall jump the air jump is available again.
        Jump();
        Assert.Equal(PlayerState.SecondJumping, hero.info.state);

        // Landing again within the delay keeps the ground.
        hero.OnDown(true);
        // The brief false between two trues must not count as leaving the ground; otherwise the
        // next jump would be SecondJumping.
        hero.OnDown(false);
        hero.OnDown(true);
        Engine.Step(10);
        Jump();
        Assert.Equal(PlayerState.Jumping, hero.info.state);
    }

    [Fact]
    public void FallsAndSlidesOnlyIntoTheWallItFaces()
    {
        PlayerController hero = Started();
        Engine.Step(1);
        // With no ground contact, the second step leaves the hero Falling.
        Assert.Equal(PlayerState.Falling, hero.info.state);

        // The hero faces direction 1, so contact with a left wall keeps it Falling, while a right
        // wall makes it slide.
        hero.OnLeft(true);
        Engine.Step(1);
        Assert.Equal(PlayerState.Falling, hero.info.state);
        hero.OnRight(true);
        Engine.Step(1);
        Assert.Equal(PlayerState.Sliding, hero.info.state);
        // Sliding holds y velocity at -velocitySlice.
        Assert.Equal(-hero.velocitySlice, hero.info.velocity.y);
    }

    [Fact]
    public void EnemiesKillUnlessShieldOrGodAndResetClearsMotion()
    {
        PlayerController hero = Started();
        // The enemy is told apart by the Program.Enemy layer; the wall box on Default kills no
        // one.
        GameObject enemy = Program.Box("Enemy", new Vector3(), Program.Enemy);
        hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(Program.Box("Wall", new Vector3(), Program.Default)));
        Assert.Equal(0, died);
        hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(enemy));
        hero.gameObject.SendMessage("OnParticleCollision", enemy);
        // A collision and a particle hit each raise one OnPlayerDied, so died reaches 2.
        Assert.Equal(2, died);

        // The shield absorbs one hit and is then cleared, while god blocks both kinds of hit.
        hero.shield = true;
        hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(enemy));
        Assert.Equal(2, died);
        Assert.False(hero.shield);
        hero.god = true;
        hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(enemy));
        hero.gameObject.SendMessage("OnParticleCollision", enemy);
        Assert.Equal(2, died);

        // Contacts, input and motion are built up so that Reset has something to clear.
        hero.OnDown(true);
        hero.OnLeft(true);
        Messenger.Invoke("OnMove", 1);
        Engine.Step(5);
        hero.Reset();
        Assert.Equal(Vector2.zero, hero.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(Vector2.zero, hero.info.velocity);
        Assert.Equal(0, hero.info.lowLevelInput);
        Assert.False(hero.info.down || hero.info.left || hero.info.right);
    }

    [Fact]
    public void AnimationFollowsStateAndFacing()
    {
        PlayerController hero = Started();
        PlayerAnimation animation = hero.GetComponent<PlayerAnimation>();
        Spine.AnimationState state = hero.GetComponent<SkeletonAnimation>().state;
        Engine.Step(1);
        // Without ground contact, track 0 plays Fall.
        Assert.Equal("Fall", state.current[0]);
        hero.OnDown(true);
        Engine.Step(1);
        // Landing plays StopRun with Edle queued after it, and the ground particle starts.
        Assert.Equal("StopRun", state.current[0]);
        Assert.Equal("Edle", state.queued[0]);
        Assert.True(animation.groundParticle.isPlaying);

        Jump();
        Assert.Equal("Jump", state.current[0]);
        hero.OnDown(true);
        Messenger.Invoke("OnMove", 1);
        Engine.Step(1);
        // Grounded with input 1, the hero plays Run.
        Assert.Equal("Run", state.current[0]);
        Jump();
        Assert.Equal("SecondJump", state.current[0]);

        hero.OnLeft(true);
        Jump();
        Assert.Equal("WallJump", state.current[0]);
        Assert.True(animation.wallParticle.isPlaying);
        hero.OnRight(true);
        // After the wall jump, contact with the right wall for 45 steps ends with Slide on track
        // 0.
        Engine.Step(45);
        Assert.Equal("Slide", state.current[0]);

        hero.info.ChangeDirection(-1);
        // ChangeDirection mirrors the hero by setting localScale.x to the direction.
        Assert.Equal(-1, hero.transform.localScale.x);
    }

    [Fact]
    public void AudioPlaysByStateAndEventUnlessSoundIsOff()
    {
        PlayerController hero = Started();
        PlayerAudio audio = hero.GetComponent<PlayerAudio>();
        hero.OnDown(true);
        Jump();
        Assert.True(audio.jump.isPlaying);
        hero.OnRight(true);
        Engine.Step(45);
        Assert.True(audio.slide.isPlaying);
        Messenger.Invoke("OnPaused");
        // OnPaused and OnPlayerDied each stop the slide sound, so it is restarted between the two
        // checks.
        Assert.False(audio.slide.isPlaying);
        audio.slide.Play();
        Messenger.Invoke("OnPlayerDied");
        Assert.False(audio.slide.isPlaying);
        // A Spine Step event on the animation state plays the step sound.
        audio.animation.state.RaiseEvent("Step");
        Assert.True(audio.step.isPlaying);

        GameManager.data.Sound = false;
        // The sources are stopped first, so isPlaying reflects only what happens while Sound is
        // off.
        audio.step.Stop();
        audio.jump.Stop();
        audio.animation.state.RaiseEvent("Step");
        hero.OnDown(true);
        Jump();
        Assert.False(audio.step.isPlaying || audio.jump.isPlaying);
    }

    [Fact]
    public void StateAndDirectionEventsOnlyOnRealChanges()
    {
        PlayerInfo info = new PlayerInfo();
        int states = 0, directions = 0;
        info.onStateChanged += (last, next) => states++;
        info.onDirectionChanged += direction => directions++;
        info.ChangeState(PlayerState.Running);
        // Changing to the state already held raises no second event, so states stays 1.
        info.ChangeState(PlayerState.Running);
        Assert.Equal(1, states);

        // Direction 0 is ignored and 1 equals the current direction, so neither fires. The true
        // argument forces an event without a change, and -1 is a real change, giving 2.
        info.ChangeDirection(0);
        info.ChangeDirection(1);
        Assert.Equal(1, info.direction);
        Assert.Equal(0, directions);
        info.ChangeDirection(1, true);
        info.ChangeDirection(-1);
        Assert.Equal(2, directions);
    }

    [Fact]
    public void MessagesSkipDestroyedObjects()
    {
        PlayerController hero = Started();
        // Clearing destroys the hero, so Messenger must skip its handler and lowLevelInput stays
        // 0.
        Engine.Clear();
        Messenger.Invoke("OnMove", 1);
        Assert.Equal(0, hero.info.lowLevelInput);
    }
}
