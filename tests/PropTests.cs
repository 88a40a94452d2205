/*
 * Tests the door, jump trigger, BadHead patrol and spawn check, saw and turret. Objects are built
 * with Program.Box on chosen layers, and collisions and trigger entries are delivered by
 * SendMessage rather than by physics. Hero makes a box tagged Player on a given layer. OnGameEnded
 * broadcasts are counted in ended through Messenger.RegisterAll.
 */
using UnityEngine;
using Xunit;

public class PropTests
{
    int ended;

    public PropTests()
    {
        Engine.Clear();
        Messenger.RegisterAll(this);
    }

    [Messenger.Handler("OnGameEnded", false)]
    void OnGameEnded()
    {
        ended++;
    }

    static GameObject Hero(Vector3 position, int layer)
    {
        GameObject hero = Program.Box("Hero", position, layer);
        hero.tag = "Player";
        return hero;
    }

    [Fact]
    public void DoorOpensWithTheKeyEndsTheGameAndClosesOnRespawn()
    {
        PlayerController hero = Program.Hero(new Vector3());
        Core core = Program.Level(hero.transform);
        Engine.Step(1);
        GameObject door = core.door.gameObject;
        Spine.AnimationState state = door.GetComponent<Spine.Unity.SkeletonAnimation>().state;
        // Before OnKeyUsed the door is shut, so the hero entering ends nothing.
        door.SendMessage("OnTriggerEnter2D", hero.GetComponent<BoxCollider2D>());
        Assert.Equal(0, ended);

        // OnKeyUsed plays Open, and only after that does entering raise OnGameEnded.
        Messenger.Invoke("OnKeyUsed");
        Assert.Equal("Open", state.current[0]);
        door.SendMessage("OnTriggerEnter2D", hero.GetComponent<BoxCollider2D>());
        Assert.Equal(1, ended);

        // A respawn shuts the door again: opened is reset and Close plays.
        Messenger.Invoke("OnPlayerRespawned");
        Assert.False(door.GetComponent<Door>().opened);
        Assert.Equal("Close", state.current[0]);
    }

    [Fact]
    public void JumpTriggerJumpsOnlyTheHero()
    {
        PlayerController hero = Program.Hero(new Vector3());
        GameObject trigger = Program.Box("JumpTrigger", new Vector3(), Program.IgnoreRaycast);
        trigger.AddComponent<JumpTrigger>();
        hero.OnDown(true);
        Engine.Step(1);
        // A rock entering the trigger must not make the grounded hero jump.
        trigger.SendMessage("OnTriggerEnter2D", Program.Box("Rock", new Vector3(), Program.Default).GetComponent<BoxCollider2D>());
        Engine.Step(1);
        Assert.NotEqual(PlayerState.Jumping, hero.info.state);
        trigger.SendMessage("OnTriggerEnter2D", hero.GetComponent<BoxCollider2D>());
        Engine.Step(1);
        // The hero entering the trigger makes it jump on the next step.
        Assert.Equal(PlayerState.Jumping, hero.info.state);
    }

    static BadHeadController Head(float y, bool detection)
    {
        BadHeadController head = Program.Box("BadHead", new Vector3(0, y, 0), Program.Enemy).AddComponent<BadHeadController>();
        // point is the patrol end 4 units along x. collisionMask covers only Default, the layer
        // the hero box is built on.
        head.point = new Vector3(4, 0, 0);
        head.collisionMask = 1 << Program.Default;
        head.info.detection = detection;
        return head;
    }

    [Fact]
    public void BadHeadPatrolsAndSpeedsUpWhileItSeesTheHero()
    {
        // Both see the hero; only the one with detection speeds up, until its leg ends.
        BadHeadController plain = Head(0.25f, false);
        BadHeadController seeing = Head(0, true);
        GameObject hero = Hero(new Vector3(3, 0, 0), Program.Default);
        // After 26 steps, plain has moved about 1 unit and seeing about 2, so detection roughly
        // doubles the speed.
        Engine.Step(26);
        Assert.Equal(1, plain.transform.position.x, 0);
        Assert.Equal(2, seeing.transform.position.x, 0);
        Assert.True(seeing.info.detected);

        // With the hero moved out of sight, detection ends. Seeing has turned Left by then.
        hero.transform.position = new Vector3(0, 10, 0);
        Engine.Step(26);
        Assert.Equal(Direction.Left, seeing.info.direction);
        Assert.False(seeing.info.detected);
        // At normal speed a 4-unit leg takes about 100 steps. After 102 steps plain is at 4
        // heading Left, and 100 steps later it is back at 0 heading Right.
        Engine.Step(50);
        Assert.Equal(2, seeing.transform.position.x, 0);
        Assert.Equal(Direction.Left, plain.info.direction);
        Assert.Equal(4, plain.transform.position.x, 0);
        Engine.Step(100);
        Assert.Equal(Direction.Right, plain.info.direction);
        Assert.Equal(0, plain.transform.position.x, 0);

        bool attacked = false;
        plain.info.onAttack += () => attacked = true;
        // Touching the hero raises onAttack.
        plain.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(hero));
        Assert.True(attacked);
    }

    // A head at height y with a ground wall at wallX, after its first frame.
    static GameObject Spawned(float y, float wallX)
    {
        Program.Box("Wall", new Vector3(wallX, y, 0), Program.Default);
        GameObject head = Program.Box("BadHead", new Vector3(0, y, 0), Program.Enemy);
        BadHeadAutoDestroyer check = head.AddComponent<BadHeadAutoDestroyer>();
        check.groundMask = 1 << Program.Default;
        // groundMask sees only Default, where the walls are. mask also includes layer 1, where the
        // spawn test puts the hero.
        check.mask = 1 << Program.Default | 1 << 1;
        return head;
    }

    [Fact]
    public void BadHeadSpawnCheckNeedsRoomAndAClearPath()
    {
        // cramped has a wall 4 units away and free one 12 units away. blocked has the same room as
        // free, but the layer-1 hero at x 3 stands in its row.
        GameObject cramped = Spawned(0, 4);
        GameObject free = Spawned(5, 12);
        GameObject blocked = Spawned(10, 12);
        Hero(new Vector3(3, 10, 0), 1);
        Engine.Step(1);
        Assert.False(cramped.activeSelf);
        Assert.False(blocked.activeSelf);
        Assert.True(free.activeSelf);
        // Once the check passes it turns itself off, and the head's patrol point x lands between 4
        // and 9.5, short of the wall at 12.
        Assert.False(free.GetComponent<BadHeadAutoDestroyer>().enabled);
        Assert.InRange(free.GetComponent<BadHeadController>().point.x, 4, 9.5f);
    }

    [Fact]
    public void SawMovesToItsTargetAndBackAgain()
    {
        SawMover saw = Program.Box("Saw", new Vector3(), Program.Enemy).AddComponent<SawMover>();
        saw.moveTo = new GameObject("SawEnd").transform;
        saw.moveTo.position = new Vector3(4, 0, 0);
        // The saw covers about 0.1 units per step. It is at 2 after 21 steps and at the target 4
        // after 41, back at 0 after 40 more and at 4 again after another 40.
        Engine.Step(21);
        Assert.Equal(2, saw.transform.position.x, 0);
        Engine.Step(20);
        Assert.Equal(4, saw.transform.position.x, 0);
        Engine.Step(40);
        Assert.Equal(0, saw.transform.position.x, 0);
        Engine.Step(40);
        Assert.Equal(4, saw.transform.position.x, 0);
    }

    [Fact]
    public void TurretInViewOfTheHeroIsHidden()
    {
        // The hero at (5, 0) has a clear line to the turret at the origin. The wall at (2.5, 2.5)
        // is the midpoint of the line from (0, 5) to (5, 0).
        Hero(new Vector3(5, 0, 0), Program.Default);
        Program.Box("Wall", new Vector3(2.5f, 2.5f, 0), Program.Default);
        GameObject inView = Program.Box("Turret", new Vector3(), Program.Enemy);
        inView.AddComponent<TurretDestroyer>().mask = 1 << Program.Default;
        GameObject behindWall = Program.Box("Turret", new Vector3(0, 5, 0), Program.Enemy);
        behindWall.AddComponent<TurretDestroyer>().mask = 1 << Program.Default;
        Engine.Step(1);
        // The turret the hero can see is deactivated. The one behind the wall stays active and
        // turns its check off.
        Assert.False(inView.activeSelf);
        Assert.True(behindWall.activeSelf);
        Assert.False(behindWall.GetComponent<TurretDestroyer>().enabled);
    }
}
