/*
 * Builds the data assets, the arena prefabs and the world objects, and hands each instance to the
 * components that use it. BuildAssets makes the site config, the palette, the card levels and the
 * AI profiles. BuildPrefabs then makes the ink ball, the unit canvas, the units, the catapult and
 * the cards; they read the levels and those two prefabs, so BuildPrefabs has to follow
 * BuildAssets. BuildWorld adds the camera, sounds and managers, passes the card list and levels to
 * the database and entity manager, and ends with BuildArena, which creates the GameManager, the
 * end zones and both players.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using SplashRoyale;
using UNIT = SplashRoyale.GameConstants.UNIT_TYPE;
using TARGET = SplashRoyale.GameConstants.UNIT_ATTACKABLE;
using TEAM = SplashRoyale.GameConstants.ENTITY_TEAM;
using CARD = SplashRoyale.GameConstants.CARD_TYPE;

// The assets, the arena's prefabs and the world: camera, sounds, managers, arena, players.
public sealed partial class SplashScene
{
    // The arena: 10 x 16 world units centred on the origin (the Grid's scale), seen from above.
    const float ArenaWidth = 10f, ArenaLength = 16f;

    // Every sound the code plays by name.
    static readonly string[] soundNames = { "Bomb", "Boom", "Shot", "Bubble", "Tada", "Victory", "Spawn" };

    void BuildAssets()
    {
        Config = ScriptableObject.CreateInstance<ConfigSite>();
        Config.name = "ConfigSite";
        // The config's URLs come from Servers, so the servers object has to be set before this
        // runs.
        Config.url_root = Servers.UrlRoot;
        Config.url_root_image = Servers.ImageUrlRoot;

        Palette = ScriptableObject.CreateInstance<Palette>();
        Palette.Green = new Color(0.2f, 0.7f, 0.3f);
        Palette.FlashyGreen = new Color(0.3f, 1f, 0.2f);
        Palette.Emerald = new Color(0.31f, 0.78f, 0.47f);
        Palette.Orange = new Color(1f, 0.59f, 0f);
        Palette.Red = new Color(0.9f, 0.2f, 0.2f);
        Palette.Purple = new Color(0.61f, 0.15f, 0.69f);
        Palette.Brown = new Color(0.55f, 0.35f, 0.2f);
        Palette.Pale = new Color(0.96f, 0.92f, 0.84f);
        Palette.Yellow = new Color(0.93f, 0.8f, 0.22f);
        Palette.Coldgrey = new Color(0.55f, 0.6f, 0.65f);
        Palette.Blue = new Color(0.1f, 0.67f, 0.89f);
        Palette.Grey = new Color(0.5f, 0.5f, 0.5f);
        Palette.White = Color.white;

        // Level 1 to 5: stats multipliers and the soft currency cost to reach the level
        float[] multipliers = { 1f, 1.1f, 1.2f, 1.35f, 1.5f };
        // Both arrays are read by the same index, so costs needs at least as many entries as
        // multipliers. For example, index 2 (level 3) gets multiplier 1.2 on both damage and
        // health and costs 120.
        int[] costs = { 0, 50, 120, 250, 500 };
        for (int i = 0; i < multipliers.Length; i++)
        {
            Levels.Add(new CardLevelInfo { DamageMultiplier = multipliers[i], HealthMultiplier = multipliers[i], Cost = costs[i] });
        }

        // The arguments map in order to deltaPlayerLevel, lockedPlayerCardsCount, the minimum and
        // maximum pick times, randomSendFlyingAI and aiRefillTime. The skilled profile raises the
        // first two to 1 and narrows the pick times to 2 to 4. Index 0 is the beginner profile and
        // index 1 the skilled one, as the MatchMaker rules read them.
        Profiles = new[] { Profile("Beginner AI", 0, 0, 3f, 6f, 3, 0.8f), Profile("Skilled AI", 1, 1, 2f, 4f, 2, 1f) };
    }

    static ProfileAI Profile(string name, int deltaLevel, int lockedCards, float minTime, float maxTime, int randomFlying, float refill)
    {
        ProfileAI profile = ScriptableObject.CreateInstance<ProfileAI>();
        profile.name = name;
        profile.deltaPlayerLevel = deltaLevel;
        profile.lockedPlayerCardsCount = lockedCards;
        profile.minTimePickCardAI = minTime;
        profile.maxTimePickCardAI = maxTime;
        profile.randomSendFlyingAI = randomFlying;
        profile.aiRefillTime = refill;
        return profile;
    }

    void BuildPrefabs()
    {
        Transform root = prefabs.transform;

        // The ink ball and the unit canvas come first because Unit stores both on every minion it
        // builds.
        InkBallPrefab = Go("InkBall", root).AddComponent<InkBall>();
        InkBallPrefab.Speed = 6f;
        InkBallPrefab.explodeRadius = 0.5f;
        SphereCollider inkCollider = InkBallPrefab.gameObject.AddComponent<SphereCollider>();
        inkCollider.radius = 0.15f;
        inkCollider.isTrigger = true;
        InkBallPrefab.gameObject.AddComponent<MeshRenderer>();
        InkBallPrefab.gameObject.AddComponent<TrailRenderer>();

        UnitCanvasPrefab = Fill(Ui<UnitCanvas>("UnitCanvas", root, 0, 0, 80, 16));

        // After the two types, the arguments are health, damage, range, speed and sound, as Unit
        // takes them. Archer and Tower pass an empty sound, and Tower passes a speed of 0.
        Minion squid = Unit("Squid", UNIT.GROUND, TARGET.GROUND, 120, 25, 0.8f, 1.2f, "Spawn");
        Minion shooter = Unit("Shooter", UNIT.GROUND, TARGET.GROUND, 80, 20, 2f, 1f, "Spawn");
        Minion bat = Unit("Bat", UNIT.FLYING, TARGET.GROUND, 70, 15, 1.2f, 1.6f, "Spawn");
        Minion archer = Unit("Archer", UNIT.GROUND, TARGET.ALL, 90, 20, 2.2f, 1f, "");
        Minion tower = Unit("Tower", UNIT.BUILDING, TARGET.ALL, 400, 30, 2.5f, 0f, "");

        // The catapult is not built through Unit, so it is added to EntityPrefabs by hand; its
        // missile is a child object.
        Catapult catapult = Go("Catapult", root).AddComponent<Catapult>();
        catapult.gameObject.AddComponent<Rigidbody>();
        catapult.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
        catapult.childMissile = Go("Missile", catapult.transform).transform;
        catapult.h = 4f;
        catapult.Range = 1.5f;
        catapult.Damage = 80f;
        EntityPrefabs["Catapult"] = catapult;

        VictoryFlagPrefab = Go("VictoryFlag", root, new Vector3(0, 2, 0));
        VictoryFlagPrefab.AddComponent<MeshRenderer>();

        // At least 8 cards unlocked from the start (the deck), among them the anti-air one the AI needs
        Card(1, "Squid Trio", 3, CARD.UNIT, squid, new Vector3(-0.4f, 0, 0), new Vector3(0.4f, 0, 0), new Vector3(0, 0, 0.4f));
        Card(2, "Shooter", 3, CARD.UNIT, shooter, Vector3.zero);
        Card(3, "Bat Pair", 4, CARD.UNIT, bat, new Vector3(-0.3f, 0, 0), new Vector3(0.3f, 0, 0));
        Card(4, "Archer", 3, CARD.UNIT, archer, Vector3.zero);
        Card(5, "Ink Tower", 4, CARD.BUILDING, tower, Vector3.zero);
        Card(6, "Catapult", 4, CARD.SPELL, catapult, Vector3.zero);
        Card(7, "Squid Duo", 2, CARD.UNIT, squid, new Vector3(-0.3f, 0, 0), new Vector3(0.3f, 0, 0));
        Card(8, "Archer Pair", 5, CARD.UNIT, archer, new Vector3(-0.4f, 0, 0), new Vector3(0.4f, 0, 0));
        // Cards 9 and 10 are gated by victories, and cards 11 and 12 by a hard currency price;
        // cards 1 to 8 set neither.
        Card(9, "Squid Swarm", 5, CARD.UNIT, squid, new Vector3(-0.5f, 0, 0), Vector3.zero, new Vector3(0.5f, 0, 0), new Vector3(0, 0, 0.5f)).victoryRequired = 1;
        Card(10, "Bat Swarm", 6, CARD.UNIT, bat, new Vector3(-0.4f, 0, 0), Vector3.zero, new Vector3(0.4f, 0, 0)).victoryRequired = 3;
        Card(11, "Sniper", 4, CARD.UNIT, shooter, Vector3.zero, new Vector3(0, 0, -0.5f)).hardPriceToUnlock = 10;
        Card(12, "Tower Pair", 7, CARD.BUILDING, tower, new Vector3(-0.6f, 0, 0), new Vector3(0.6f, 0, 0)).hardPriceToUnlock = 50;
    }

    // A unit prefab: Minion + NavMeshAgent + collider, a Body (with its ShootOrigin), its ink ball and unit canvas.
    Minion Unit(string name, UNIT type, TARGET attackable, float health, float damage, float range, float speed, string sound)
    {
        GameObject go = Go(name, prefabs.transform);
        go.tag = "Unit";
        NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
        agent.speed = speed;
        // Flying units sit at 1.5 and the others at 0.5, and both the collider centre and the Body
        // use that height, so the hit sphere surrounds the body.
        float height = type == UNIT.FLYING ? 1.5f : 0.5f;
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = 0.3f;
        collider.center = new Vector3(0, height, 0);

        Minion unit = go.AddComponent<Minion>();
        unit.Type = type;
        unit.Attackable = attackable;
        // Health starts equal to MaxHealth.
        unit.MaxHealth = unit.Health = health;
        unit.BaseDamage = damage;
        unit.Range = range;
        // The field of view and the single target pattern both reach 1.5 beyond the attack range.
        // For example, Shooter has range 2 and field of view 3.5.
        unit.FieldOfView = range + 1.5f;
        unit.targetPattern = new[] { new TargetDirectionAngle { range = range + 1.5f } };
        unit.FireCoolDown = 0.8f;
        unit.SpawnTime = 1f;
        unit.RotationSpeed = 5f;
        unit.autoDirection = GameConstants.UNIT_AUTOFIREDIRECTION.FORWARD;
        unit.autoFireRange = 1.2f;
        unit.autoFireFrequency = 1.5f;
        unit.InkBallPrefab = InkBallPrefab;
        unit.UnitCanvas = UnitCanvasPrefab;
        unit.UnitCanvasY = 60f;
        unit.NavMeshAgent = agent;
        unit.sound = sound;
        unit.Body = Go("Body", go.transform, new Vector3(0, height, 0)).transform;
        unit.Body.gameObject.AddComponent<MeshRenderer>();
        unit.ShootOrigin = Go("ShootOrigin", unit.Body, new Vector3(0, 0.2f, 0.3f)).transform;
        // Prefabs are keyed by name, so a second unit with the same name would replace the first
        // in EntityPrefabs.
        EntityPrefabs[name] = unit;
        return unit;
    }

    CardInfo Card(int id, string name, int cost, CARD type, Entity prefab, params Vector3[] pattern)
    {
        CardInfo card = ScriptableObject.CreateInstance<CardInfo>();
        // Both the object's name and the card's Name get the same text.
        card.name = card.Name = name;
        card.Id = id;
        card.Cost = cost;
        card.Type = type;
        card.Icon = Blank(name);
        // maxLevel reads Levels.Count at the time of the call, so the levels must be built before
        // any card.
        card.maxLevel = Levels.Count;
        // One EntityInfo per offset, all with the same prefab. Squid Trio gets three squids with
        // spawn positions (-0.4,0,0), (0.4,0,0) and (0,0,0.4); Shooter gets one at zero.
        foreach (Vector3 offset in pattern)
        {
            card.EntitiesPattern.Add(new EntityInfo { entityPrefab = prefab, spawnPosition = offset });
        }
        // Cards keeps creation order, and this same list is later passed to the database and the
        // entity manager.
        Cards.Add(card);
        return card;
    }

    void BuildWorld()
    {
        GameObject cameraObject = Root("Main Camera");
        cameraObject.tag = "MainCamera";
        // The camera sits 20 above the arena and 1.5 toward the bottom end; the 90 degree turn on
        // x points it straight down.
        cameraObject.transform.position = new Vector3(0, 20, -1.5f);
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera = cameraObject.AddComponent<Camera>();
        Camera.orthographic = true;
        Camera.orthographicSize = 10f;     // 20 units over the 1920 pixels: the arena above the hand
        cameraObject.AddComponent<CameraShake>();

        EventSystem = Root("EventSystem").AddComponent<EventSystem>();

        Transform sounds = Root("Sounds").transform;
        foreach (string sound in soundNames)
        {
            // Each named sound gets its own AudioSource with a mono clip of 4410 samples at 44100
            // Hz, one tenth of a second, named after the sound.
            Go(sound, sounds).AddComponent<AudioSource>().clip = AudioClip.Create(sound, 4410, 1, 44100, false);
        }
        Sound = Root("FGSoundManager").AddComponent<FGSoundManager>();
        Images = Root("ImageManager").AddComponent<ImageManager>();

        GameObject logic = Root("GameLogic");
        // GameLogic receives the config and palette built in BuildAssets.
        GameLogic = logic.AddComponent<GameLogicManager>();
        GameLogic.config = Config;
        GameLogic.palette = Palette;

        Transform managers = Root("Managers").transform;
        Database = Go("LocalDatabase", managers).AddComponent<LocalDatabase>();
        // Cards goes to the database by field name and to the entity manager directly, and only
        // the entity manager also receives Levels.
        Set(Database, "orderedCards", Cards);
        Entities = Go("EntityManager", managers).AddComponent<EntityManager>();
        Entities.CardsInfo = Cards;
        Entities.CardsLevelInfo = Levels;
        MatchMaker = Go("MatchMaker", managers).AddComponent<MatchMaker>();
        // The two rules' game ranges, 1 to 3 and 2 to 5, overlap at games 2 and 3.
        MatchMaker.rules = new[]
        {
            new MatchMakerRule { profileAI = Profiles[0], nbGameMin = 1, nbGameMax = 3 },
            new MatchMakerRule { profileAI = Profiles[1], nbGameMin = 2, nbGameMax = 5 },
        };
        Sprites = Go("SpriteManager", managers).AddComponent<SpriteManager>();
        // Each listed sprite field is set by name to a blank sprite named after it; three soft and
        // three hard currency pack sprites follow.
        foreach (string field in new[] { "HealthBar", "HealthBarOpponent", "greenBackground", "redBackground", "cardRedBackground", "cardGrayBackground", "softCurrency", "hardCurrency" })
        {
            Set(Sprites, field, Blank(field));
        }
        for (int i = 0; i < 3; i++)
        {
            Sprites.softCurrencyPacks.Add(Blank("SoftPack" + i));
            Sprites.hardCurrencyPacks.Add(Blank("HardPack" + i));
        }
        Sprites.grayScaleUIMaterial = new Material(Shader.Find("UI/GrayScale")) { name = "GrayScaleUI" };
        Social = Go("SocialManager", managers).AddComponent<SocialManager>();
        Saves = Go("GameSaveManager", managers).AddComponent<GameSaveManager>();
        Store = Go("Store", managers).AddComponent<Store>();
        Internet = Go("InternetChecker", managers).AddComponent<InternetChecker>();
        Ads = Go("AdsManager", managers).AddComponent<AdsManager>();
        Ads.videoProvider = AdsProvider.GoogleAdMob;
        Ads.bannerSize = new Vector2(320, 50);
        // Short ads are set to follow the game count, with 2 games between them.
        Ads.showShortAdsWithGameCount = true;
        Ads.gamesCountBetweenShortAds = 2;

        GameObject network = Root("NetworkManager");
        Network = network.AddComponent<NetworkManager>();
        Network.RemoteIp = "127.0.0.1";
        // The network manager's port is the servers' UDP port.
        Network.Port = Servers.UdpPort;

        // BuildArena runs last, after the MatchMaker and EventSystem it reads.
        BuildArena();
    }

    void BuildArena()
    {
        Transform arena = Root("Arena").transform;
        Grid = Go("Grid", arena).AddComponent<Grid>();
        // The grid is scaled by a tenth of the arena size: 1 on x and 1.6 on z.
        Grid.transform.localScale = new Vector3(ArenaWidth / 10f, 1, ArenaLength / 10f);
        Grid.DropZoneSize = 0.5f;

        Splat = Go("SplatManager", arena).AddComponent<SplatManager>();
        Splat.arenaCenter = Vector3.zero;
        Splat.arenaSize = new Vector2(ArenaWidth, ArenaLength);

        // The ends of the arena (an enemy unit entering one wins) and the alert zones before them
        float end = ArenaLength / 2f - ArenaLength * GameConstants.UNIT_SPAWN_ZONE_SIZE / 2f;
        // With depth 1.6 and offset 0.8, the top box covers z from end to end + 1.6. The bottom
        // box mirrors it, from -end - 1.6 to -end.
        Area top = Zone<Area>("TopArea", arena, end, 1.6f, 0.8f);
        top.Team = TEAM.TOP_TEAM;
        Area bottom = Zone<Area>("BottomArea", arena, -end, 1.6f, -0.8f);
        bottom.Team = TEAM.BOTTOM_TEAM;
        // Each alert box is 4 deep and centred 2 inside its end, so it covers the 4 units just
        // before that end: end - 4 to end at the top, and -end to -end + 4 at the bottom.
        AlertArea topAlert = Zone<AlertArea>("TopAlertArea", arena, end - 2f, 4f, 0);
        topAlert.Team = TEAM.TOP_TEAM;
        AlertArea bottomAlert = Zone<AlertArea>("BottomAlertArea", arena, 2f - end, 4f, 0);
        bottomAlert.Team = TEAM.BOTTOM_TEAM;

        GameObject gameManagerObject = Root("GameManager");
        Game = gameManagerObject.AddComponent<GameManager>();
        // The four zones are set on the GameManager by field name.
        Set(Game, "topArea", top);
        Set(Game, "bottomArea", bottom);
        Set(Game, "topAlertArea", topAlert);
        Set(Game, "bottomAlertArea", bottomAlert);
        // The destinations lie 1 beyond each end, at z 9 and -9.
        Game.topDestination = Go("TopDestination", arena, new Vector3(0, 0, ArenaLength / 2f + 1f));
        Game.bottomDestination = Go("BottomDestination", arena, new Vector3(0, 0, -ArenaLength / 2f - 1f));
        Game.splatManager = Splat;
        Game.EntitiesParent = Go("Entities", arena).transform;
        Game.InkBallsContainer = Go("InkBalls", arena).transform;
        // Game.map is later read by BuildMainMenu.
        Game.map = Go("Map", arena);
        Game.map.AddComponent<MeshRenderer>();
        Game.cup = Go("Cup", arena, new Vector3(0, 1, 0));
        Game.cup.SetActive(false);
        Game.victoryFlag = VictoryFlagPrefab;
        Game.IntroTimeline = Go("IntroTimeline", arena).AddComponent<PlayableDirector>();
        Game.CanDrag = true;
        Game.ResourceSpeed = 0.5f;
        Game.aiRefillTime = 1f;
        Game.eventSystem = EventSystem;

        // Both players are children of the GameManager object. The human plays the bottom team and
        // the AI the top team, and their colours become Splat's team colours through an int cast.
        Player = Go("Player", gameManagerObject.transform).AddComponent<PlayerHuman>();
        Player.Team = TEAM.BOTTOM_TEAM;
        Player.SplashColor = GameConstants.SplashColor.BLUE;
        Player.Deck = Player.gameObject.AddComponent<Deck>();
        Ai = Go("Opponent", gameManagerObject.transform).AddComponent<PlayerAi>();
        Ai.Team = TEAM.TOP_TEAM;
        Ai.SplashColor = GameConstants.SplashColor.ORANGE;
        Ai.isPlaying = true;
        // The AI is given the top alert area, the one on its own side.
        Ai.AlertArea = topAlert.gameObject;
        Game.Player = Player;
        Game.Opponent = Ai;
        // The MatchMaker gets the same PlayerAi that Game uses as its opponent.
        MatchMaker.playerAI = Ai;
        Splat.bottomTeamColor = (int)Player.SplashColor;
        Splat.topTeamColor = (int)Ai.SplashColor;
    }

    // A trigger box across the arena at z, depth deep, its box shifted by offset along z.
    static T Zone<T>(string name, Transform parent, float z, float depth, float offset) where T : Component
    {
        GameObject go = Go(name, parent, new Vector3(0, 0, z));
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The box spans the full arena width, stands 4 tall, and is depth deep along z.
        box.size = new Vector3(ArenaWidth, 4f, depth);
        box.center = new Vector3(0, 0, offset);
        // T is added to the same object as the trigger box and is what the method returns.
        return go.AddComponent<T>();
    }
}
