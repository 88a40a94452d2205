// The start: a console host standing in for the Unity player. It builds the level scene as the
// scene would, steps the stand-in engine's frames and turns typed lines into the messages and
// contacts that input and physics would send.
using System;
using CreativeSpore.SuperTilemapEditor;
using Spine.Unity;
using UnityEngine;

public class Program
{
    public const int Default = 0;
    public const int IgnoreRaycast = 2;
    public const int Enemy = 8;
    public const uint Grass = 2;
    public const int Keep = 9;

    PlayerController hero;
    Core core;
    GameObject head;
    GameObject saw;
    GameObject turret;
    GameObject trigger;
    string events = "";

    public static GameObject Box(string name, Vector3 position, int layer)
    {
        GameObject box = new GameObject(name);
        box.transform.position = position;
        box.layer = layer;
        box.AddComponent<BoxCollider2D>();
        return box;
    }

    /// <summary>
    /// The hero with its body, controller, animation and audio, as its prefab holds them.
    /// </summary>
    public static PlayerController Hero(Vector3 position)
    {
        GameObject hero = Box("Hero", position, Default);
        hero.tag = "Player";
        hero.AddComponent<Rigidbody2D>();
        PlayerController controller = hero.AddComponent<PlayerController>();
        controller.velocityRun = 5;
        controller.velocityJump = 8;
        controller.velocityWallJumpX = 4;
        controller.velocityWallJumpY = 7;
        controller.velocitySlice = 2;
        PlayerAnimation animation = hero.AddComponent<PlayerAnimation>();
        animation.controller = controller;
        animation.groundParticle = hero.AddComponent<ParticleSystem>();
        animation.wallParticle = hero.AddComponent<ParticleSystem>();
        animation.airParticle = hero.AddComponent<ParticleSystem>();
        PlayerAudio audio = hero.AddComponent<PlayerAudio>();
        audio.controller = controller;
        audio.animation = hero.GetComponent<SkeletonAnimation>();
        audio.step = hero.AddComponent<AudioSource>();
        audio.jump = hero.AddComponent<AudioSource>();
        audio.slide = hero.AddComponent<AudioSource>();
        return controller;
    }

    /// <summary>
    /// The level: tilemap, maze, one grass pattern, and Core with the key, the door and the start.
    /// </summary>
    public static Core Level(Transform start)
    {
        Tilemap tilemap = new GameObject("Tilemap").AddComponent<Tilemap>();
        MapGenerator map = new GameObject("Map").AddComponent<MapGenerator>();
        map.tilemap = tilemap;
        map.background = new GameObject("Background").transform;
        Generator generator = new GameObject("Patterns").AddComponent<Generator>();
        generator.tilemap = tilemap;
        generator.resumeId = Keep;
        // Grass grows on a floor: the empty tile over a wall, the wall kept.
        Pattern grass = new Pattern { x = 1, y = 2, tileIdsBefore = new uint[] { Tilemap.Empty, map.wallTile }, tileIdsAfter = new uint[] { Grass, Keep }, radius = 3, reservedRadius = 2 };
        generator.patterns = new[] { new Generator.PatternInfo { pattern = grass, propability = 1 } };
        GameObject door = Box("Door", new Vector3(), IgnoreRaycast);
        door.AddComponent<SkeletonAnimation>();
        door.AddComponent<Door>();
        Core core = new GameObject("Core").AddComponent<Core>();
        core.generantor = map;
        core.patternGenerator = generator;
        core.key = new GameObject("Key").transform;
        core.door = door.transform;
        core.startPosition = start;
        return core;
    }

    static void Main(string[] args)
    {
        UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 0);
        new Program(args).Run();
    }

    Program(string[] args)
    {
        hero = Hero(new Vector3());
        core = Level(hero.transform);
        Messenger.RegisterAll(this);
        if (args.Length > 2)
        {
            core.builder = true;
            core.x = int.Parse(args[1]);
            core.y = int.Parse(args[2]);
            core.Generate();
        }
        Engine.Step(1);
        MapGenerator map = core.generantor;
        Tilemap tilemap = core.patternGenerator.tilemap;
        Console.WriteLine("map " + map.MapSizeX + " x " + map.MapSizeY + " cells");
        for (int y = tilemap.GridHeight - 1; y >= 0; y--)
        {
            string row = "";
            for (int x = 0; x < tilemap.GridWidth; x++)
            {
                uint tile = tilemap.GetTileData(x, y);
                row += At(0, x, y) ? 'S' : At(1, x, y) ? 'K' : At(2, x, y) ? 'D'
                    : tile == map.wallTile ? '#' : tile == Grass ? '"' : '.';
            }
            Console.WriteLine(row);
        }

        // Wall cells get colliders for the rays; the bad head goes on the floor with the longest
        // run to the right, the turret at the key, the saw above the door, the trigger by the start.
        Cell[,] cells = map.GetMap();
        Vector3 spot = new Vector3();
        int longest = -1;
        for (int x = 0; x < map.MapSizeX; x++)
        {
            for (int y = 0; y < map.MapSizeY; y++)
            {
                if (cells[x, y].Type == (int)Blocks.wall)
                {
                    Vector3 center = new Vector3((x + 0.5f) * map.CellSizeX, (y + 0.5f) * map.CellSizeY, 0);
                    Box("Wall", center, Default).GetComponent<BoxCollider2D>().size = new Vector2(map.CellSizeX, map.CellSizeY);
                }
                else if (cells[x, y].Down.Type == (int)Blocks.wall)
                {
                    int run = 0;
                    while (cells[x + run + 1, y].Type == (int)Blocks.empty)
                    {
                        run++;
                    }
                    if (run > longest)
                    {
                        longest = run;
                        spot = new Vector3(x * map.CellSizeX + 0.5f, y * map.CellSizeY + 0.5f, 0);
                    }
                }
            }
        }
        head = Box("BadHead", spot, Enemy);
        BadHeadAutoDestroyer check = head.AddComponent<BadHeadAutoDestroyer>();
        check.groundMask = check.mask = head.GetComponent<BadHeadController>().collisionMask = 1 << Default;
        head.GetComponent<BadHeadController>().info.onAttack += () => events += " onAttack";
        turret = Box("Turret", core.key.position, Enemy);
        turret.AddComponent<TurretDestroyer>().mask = 1 << Default;
        saw = Box("Saw", core.door.position + new Vector3(-1, 2, 0), Enemy);
        saw.AddComponent<SawMover>().moveTo = new GameObject("SawEnd").transform;
        saw.GetComponent<SawMover>().moveTo.position = core.door.position + new Vector3(1, 2, 0);
        trigger = Box("JumpTrigger", core.startPosition.position + new Vector3(1, 0, 0), IgnoreRaycast);
        trigger.AddComponent<JumpTrigger>();
        Engine.Step(1);
    }

    void Run()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            int value = words.Length > 1 ? int.Parse(words[1]) : 1;
            GameObject player = hero.gameObject;
            switch (words[0])
            {
                case "ground":
                case "left":
                case "right":
                    player.SendMessage(words[0] == "ground" ? "OnDown" : words[0] == "left" ? "OnLeft" : "OnRight", value == 1);
                    break;
                case "door":
                    core.door.gameObject.SendMessage("OnTriggerEnter2D", player.GetComponent<BoxCollider2D>());
                    break;
                case "trigger":
                    trigger.SendMessage("OnTriggerEnter2D", player.GetComponent<BoxCollider2D>());
                    break;
                case "head":
                case "saw":
                    GameObject enemy = words[0] == "head" ? head : saw;
                    player.SendMessage("OnCollisionEnter2D", new Collision2D(enemy));
                    enemy.SendMessage("OnCollisionEnter2D", new Collision2D(player));
                    break;
                case "shot":
                    player.SendMessage("OnParticleCollision", turret);
                    break;
                case "sound":
                    GameManager.data.Sound = value == 1;
                    break;
                case "step":
                    Engine.Step(value);
                    break;
                default:
                    Messenger.Invoke(words[0], words.Length > 1 ? new object[] { value } : new object[0]);
                    break;
            }
            Status();
        }
    }

    void Status()
    {
        Spine.AnimationState anim = hero.GetComponent<SkeletonAnimation>().state;
        PlayerAudio audio = hero.GetComponent<PlayerAudio>();
        BadHeadController badHead = head.GetComponent<BadHeadController>();
        Console.WriteLine(hero.info.state + " v=" + hero.GetComponent<Rigidbody2D>().velocity + " facing=" + hero.info.direction
            + " anim=" + (anim.current.ContainsKey(0) ? anim.current[0] : "-") + (anim.queued.ContainsKey(0) ? ">" + anim.queued[0] : "")
            + " sounds=" + (audio.step.isPlaying ? "step," : "") + (audio.jump.isPlaying ? "jump," : "") + (audio.slide.isPlaying ? "slide," : "")
            + " door=" + (core.door.GetComponent<Door>().opened ? "open" : "closed")
            + " head=" + (head.activeSelf ? (Vector2)head.transform.position + " " + badHead.info.direction + " sees=" + badHead.info.detected : "off")
            + " saw=" + (Vector2)saw.transform.position + " turret=" + (turret.activeSelf ? "on" : "off") + events);
        events = "";
    }

    [Messenger.Handler("OnPlayerDied", false)]
    void OnPlayerDied()
    {
        events += " OnPlayerDied";
    }

    [Messenger.Handler("OnGameEnded", false)]
    void OnGameEnded()
    {
        events += " OnGameEnded";
    }

    // The start, key and door points as Core reserved them, in that order.
    bool At(int point, int x, int y)
    {
        Vector2 position = core.patternGenerator.reservedPoints[point];
        return (int)position.x == x && (int)position.y == y;
    }
}
