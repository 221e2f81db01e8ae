/*
 * Drives the game through the engine and checks its behaviour from the outside. Each test sets
 * inputs with Engine.Set, advances whole frames with Run, and asserts on positions, velocities,
 * HUD text, health, sounds, particles, object counts and the loaded scene. The constructor seeds
 * Random with 1 and plays the scene, then runs one frame before looking up the player and the
 * manager, so every test begins from the same seeded state. Engine and Physics keep static state,
 * so the assembly attribute turns off parallel test runs. Spawn and HoldAndWatchVaccines are
 * shared helpers that place an enemy and pin it in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, then the rules those jobs rest on; each through the scene DarkTest
/// as example/ builds it, started afresh and stepped one 0.02 s frame at a time.
/// </summary>
public class JobTests
{
    readonly PlayerController player;
    readonly GameManager manager;

    public JobTests()
    {
        // Seeding comes first, so any random choice made while the scene is set up repeats from
        // test to test; the pickup-drop test reseeds on its own.
        Random.InitState(1);
        DarkTest.Register();
        Engine.Play("DarkTest");
        // One frame runs before the look-ups, so the start-up state that the first test asserts
        // (health 100, cursor locked) is already in place.
        Run(0.02f);
        player = Object.FindObjectOfType<PlayerController>();
        manager = Object.FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// The frame count is Round(seconds / frame time): with 0.02 s frames, Run(3.98f) steps 199
    /// frames and Run(4) steps 200. Rounding, rather than truncating, keeps a float quotient like
    /// 198.9999 from losing a frame.
    /// </summary>
    static void Run(float seconds)
    {
        for (int i = 0; i < System.Math.Round(seconds / Time.deltaTime); i++)
            Engine.Step();
    }

    /// <summary>
    /// The input is released only after the last frame has run, so every frame of the hold sees it
    /// pressed; the default hold is one frame.
    /// </summary>
    static void Press(string path, float seconds = 0.02f)
    {
        Engine.Set(path, 1);
        Run(seconds);
        Engine.Set(path, 0);
    }

    /// <summary>
    /// Distance with height ignored: (3, 5, 4) against the origin gives 5.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, 0, a.z - b.z).magnitude;

    float Health => player.playerHealthSlider.value;

    /// <summary>
    /// The type's numeric value indexes the first tower's prefab list, and the enemy stands at
    /// height 1. The enemy is not put in manager.currentEnemies; tests that need it there add it by
    /// hand.
    /// </summary>
    Enemy Spawn(Enemy.Type type, float x, float z) =>
        Object.Instantiate(manager.spawners[0].enemyPrefabs[(int)type], new Vector3(x, 1, z), Quaternion.identity);

    /// <summary>Keeps the enemy in place while the frames run; true if a vaccine was thrown meanwhile.</summary>
    static bool HoldAndWatchVaccines(Enemy enemy, Vector3 at, float seconds)
    {
        bool thrown = false;
        // Vaccines already flying are counted first, so only new ones count as a throw.
        int flying = Object.FindObjectsOfType<Vaccine>().Length;
        for (int i = 0; i < System.Math.Round(seconds / Time.deltaTime); i++)
        {
            // Resetting the position before every frame cancels any chasing, so the distance to
            // the player stays the one under test.
            enemy.transform.position = at;
            Run(0.02f);
            int now = Object.FindObjectsOfType<Vaccine>().Length;
            // Each frame is compared with the frame before, not with the start, so vaccines that
            // returned earlier cannot hide a later throw.
            thrown |= now > flying;
            flying = now;
        }
        return thrown;
    }

    [Fact]
    public void StartWakesThePlayerAndPartsTheBulletLayer()
    {
        Assert.Equal(100, Health);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The game's call is checked in only one order per pair; IgnoreLayerCollision records both
        // orders.
        Assert.True(Physics.GetIgnoreLayerCollision(12, 11) && Physics.GetIgnoreLayerCollision(12, 13));
        // At the walking speed of about 5 units a second seen in the key test, 10 frames carry the
        // player about 1 unit, well past 0.5.
        Press("<Keyboard>/w", 0.2f);
        Assert.True(player.transform.position.z > 0.5f);
    }

    [Fact]
    public void TheHudShowsTheNearestTowersSignalAndTheTowerCount()
    {
        Run(0.2f);
        // Moving the player to z 10 raises the shown signal from 8550 to 8670, so the figure
        // follows the player's position.
        Assert.Equal("5G Signal: 8550", player.textSignal.text);
        Assert.Equal("5G Towers: 3", player.textSpawners.text);
        player.transform.position = new Vector3(0, 1, 10);
        Run(0.2f);
        Assert.Equal("5G Signal: 8670", player.textSignal.text);
    }

    [Fact]
    public void TheNearestTowerSpawnsAnEnemyTowardThePlayerAfterFourSeconds()
    {
        // 199 frames pass with no enemy, and the 200th frame, at exactly 4 s, brings the first
        // one.
        Run(3.98f);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Run(0.02f);
        var enemy = Assert.Single(Object.FindObjectsOfType<Enemy>());
        var tower = manager.spawners[0];
        // Between 1.9 and 2 units from the tower, and at least 1.9 units nearer the player than
        // the tower is: the enemy stands about 2 units out from the tower, on the player's side.
        Assert.InRange(Flat(enemy.transform.position, tower.transform.position), 1.9f, 2f);
        Assert.True(Flat(enemy.transform.position, player.transform.position) < Flat(tower.transform.position, player.transform.position) - 1.9f);
        Assert.True(tower.spawnParticles.IsAlive() && tower.audioSourceSpawn.isPlaying);
        Assert.Equal(manager.currentEnemies, new[] { enemy });
    }

    [Fact]
    public void KeysMoveThePlayerAlongItsFacingAndShiftSprints()
    {
        // A 90 degree turn about y makes +x the facing, so the walk shows up in x alone.
        player.transform.Rotate(new Vector3(0, 90, 0));
        Engine.Set("<Keyboard>/w", 1);
        Run(1);
        Assert.InRange(player.transform.position.x, 4.8f, 5.2f);
        Assert.Equal(0.5f, player.audioSourceMove.volume);
        Engine.Set("<Keyboard>/leftShift", 1);
        Run(1);
        // A second of sprinting adds about 7.5 units to the walk's 5, which makes the sprint about
        // 1.5 times the walking speed.
        Assert.InRange(player.transform.position.x, 12.2f, 12.8f);
        Assert.True(player.cam.GetComponent<Camera>().fieldOfView > 62);
        Assert.True(player.audioSourceMove.clip == player.soundRun && player.audioSourceMove.isPlaying);
        Assert.True(player.weaponAnimator.bools["swing"]);
        // No frame runs between the shift release and the two checks below, so the swing flag and
        // the walking clip must change as soon as the key changes.
        Engine.Set("<Keyboard>/leftShift", 0);
        Assert.False(player.weaponAnimator.bools["swing"]);
        Assert.Equal(player.soundWalk, player.audioSourceMove.clip);
        Engine.Set("<Keyboard>/w", 0);
        Run(0.1f);
        // Exactly zero after 5 frames, so stopping does not coast.
        Assert.Equal(0, player.GetComponent<Rigidbody>().velocity.magnitude);
        Assert.Equal(0, player.audioSourceMove.volume);
    }

    [Fact]
    public void SpaceJumpsOnceAndOnlyFromTheGround()
    {
        var body = player.GetComponent<Rigidbody>();
        Engine.Set("<Keyboard>/w", 1);
        Press("<Keyboard>/space");
        // One jump force of 300 starts at 6 units a second, less a frame of gravity.
        Assert.InRange(body.velocity.y, 5.7f, 5.9f);
        Assert.True(player.audioSourceSoundJump.isPlaying);
        Run(0.2f);
        Assert.Equal(0, player.audioSourceMove.volume);
        // Ten frames after the jump the body is still in the air. With no second jump, about 11
        // frames of gravity leave 5.8 − 11 × 0.196 ≈ 3.64, under 4; a second jump would have
        // brought it back near 5.8.
        Press("<Keyboard>/space");
        Assert.True(body.velocity.y < 4);
        Run(1.5f);
        // After landing the body rests at y 1, and because w is still held the move sound returns
        // to walking volume.
        Assert.InRange(player.transform.position.y, 0.99f, 1.01f);
        Assert.Equal(0.5f, player.audioSourceMove.volume);
    }

    [Fact]
    public void MouseAndStickTurnTheBodyAndPitchTheCameraWithinNinetyDegrees()
    {
        // A mouse delta of 22.5 turns 3 degrees a frame.
        Engine.Set("<Mouse>/delta", 22.5f, 0);
        Run(0.3f);
        Engine.Set("<Mouse>/delta", 0, 0);
        // 15 frames at 3 degrees make 45 degrees, and sin 45° ≈ 0.707.
        Assert.InRange(player.transform.forward.x, 0.7f, 0.72f);
        Engine.Set("<Gamepad>/rightStick", 0, 1);
        Run(1);
        // A second of full stick would pass 90 degrees if nothing stopped it. Staying within 0.001
        // of straight up, and later straight down, shows the pitch holds at ±90.
        Assert.InRange(player.cam.forward.y, 0.999f, 1.001f);
        Engine.Set("<Gamepad>/rightStick", 0, -1);
        Run(1);
        Assert.InRange(player.cam.forward.y, -1.001f, -0.999f);
    }

    [Fact]
    public void TheLeftButtonFiresPooledBulletsThatReturnOnContactOrFalling()
    {
        Press("<Mouse>/leftButton");
        // FindObjectsOfType sees only active objects, so a bullet returned to its inactive pool no
        // longer counts; that is how the later Assert.Empty calls show the return.
        var bullet = Assert.Single(Object.FindObjectsOfType<Bullet>());
        Assert.True(bullet.transform.position.z > 2);
        Assert.True(player.audioSourceSoundShot1.isPlaying && !player.audioSourceSoundShot2.isPlaying);
        Assert.Equal("WeaponAnimation", player.weaponAnimator.state);
        Assert.True(player.muzzleParticles.IsAlive());
        Press("<Mouse>/leftButton");
        // A second shot plays the second sound, so the two shot sounds take turns.
        Assert.True(player.audioSourceSoundShot2.isPlaying);
        Run(1);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        Press("<Mouse>/leftButton");
        // A bullet dropped to y −101 is back in its pool within one frame, before it can hit
        // anything.
        Object.FindObjectOfType<Bullet>().transform.position = new Vector3(0, -101, 0);
        Run(0.02f);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
    }

    [Fact]
    public void TenHitsDestroyATowerThatSinksAndLeavesTheList()
    {
        // The second tower is the one the player's first shots hit from the start position.
        var tower = manager.spawners[1];
        Press("<Mouse>/leftButton");
        Run(1);
        Assert.True(tower.damageParticles.IsAlive() && tower.audioSourceDamage1.isPlaying && !tower.audioSourceDamage2.isPlaying);
        // With the first shot, eight more presses 0.1 s apart make nine hits, and the tower must
        // still stand.
        for (int i = 0; i < 8; i++)
            Press("<Mouse>/leftButton", 0.1f);
        Run(1);
        Assert.True(tower.isActive && tower.audioSourceDamage2.isPlaying);
        Press("<Mouse>/leftButton");
        Run(1);
        Assert.False(tower.isActive);
        Assert.True(tower.destroyParticles.IsAlive() && tower.audioSourceDestroy.isPlaying);
        Assert.Equal("5G Signal: 8550", player.textSignal.text);
        Run(2.5f);
        // The overloaded == treats a destroyed object as null, which is what this check relies on.
        Assert.True(tower == null);
        Assert.Equal(2, manager.spawners.Count);
        Assert.Equal("5G Towers: 2", player.textSpawners.text);
    }

    [Fact]
    public void ABulletHitTakesFortyFromAnEnemyAndSpraysBlood()
    {
        var enemy = Spawn(Enemy.Type.Dance, 0, 10);
        Press("<Mouse>/leftButton");
        Run(0.1f);
        // A fresh enemy starts at 100, so 60 means one hit of 40.
        Assert.Equal(60, enemy.healthSlider.value);
        var blood = Assert.Single(Object.FindObjectsOfType<Blood>());
        Assert.True(Flat(blood.transform.position, enemy.transform.position) < 5);
        Run(1);
        Assert.Empty(Object.FindObjectsOfType<Blood>());
    }

    [Fact]
    public void AKilledEnemyLeavesARagdollThrownAwayFromThePlayer()
    {
        var enemy = Spawn(Enemy.Type.Fly, 0, 10);
        // Three hits of 40 make 120, more than the enemy's 100.
        for (int i = 0; i < 3; i++)
            Press("<Mouse>/leftButton", 0.1f);
        Run(0.1f);
        Assert.True(enemy == null);
        var ragdoll = Assert.Single(Object.FindObjectsOfType<EnemyRagdoll>());
        // The enemy stood at z 10 and the player at the origin, so a positive z velocity is away
        // from the player.
        Assert.True(ragdoll.rb.velocity.z > 0.5f && !ragdoll.rb.isKinematic);
        Assert.True(ragdoll.soundDeath.isPlaying);
    }

    [Fact]
    public void EachTypeStartsItsAnimationAndChasesThePlayerAtAClampedSpeed()
    {
        // The manager is off, so no tower spawns enemies into the test.
        manager.gameObject.SetActive(false);
        var animations = new[] { "AnimDance", "AnimDance", "AnimFly", "AnimTwerk", "AnimJump" };
        // Type i stands at x = 20i − 40, from −40 to 40 at z −60; the animation list follows the
        // numeric values of Enemy.Type.
        var enemies = animations.Select((_, i) => Spawn((Enemy.Type)i, 20 * i - 40, -60)).ToList();
        Assert.Equal(animations, enemies.Select(e => e.animator.state));
        Run(6);
        // After 6 s every enemy has come more than 20 units toward the player.
        Assert.All(enemies, e => Assert.True(e.transform.position.z > -40));
        Assert.True(enemies[4].soundGrowl.isPlaying);
        enemies.ForEach(e => e.rb.velocity = new Vector3(0, 0, 40));
        Run(0.02f);
        // Each enemy is set to 40 units a second, and one frame later four of them are down to 10
        // and the last to 15.
        Assert.Equal(new[] { 10, 10, 10, 10, 15 }, enemies.Select(e => (int)System.Math.Round(e.rb.velocity.magnitude)));
        enemies[0].transform.position = new Vector3(0, -101, 0);
        // Two frames allow for the removal, since Destroy only takes effect at the end of a frame.
        Run(0.04f);
        Assert.True(enemies[0] == null);
    }

    [Fact]
    public void EnemiesThrowVaccinesThatHurtThePlayer()
    {
        // Held in place, so that a burst's vaccines don't fly into each other.
        Spawn(Enemy.Type.Walk, -10, -30).rb.isKinematic = true;
        Spawn(Enemy.Type.Fly, 10, -30).rb.isKinematic = true;
        Run(3.02f);
        Assert.Single(Object.FindObjectsOfType<Vaccine>());
        Run(0.3f);
        // 3.02 s brings the first vaccine; 0.3 s later four are flying.
        Assert.Equal(4, Object.FindObjectsOfType<Vaccine>().Length);
        Run(1);
        Assert.Empty(Object.FindObjectsOfType<Vaccine>());

        var vaccine = GameObject.FindGameObjectWithTag("ObjectPoolEnemy").GetComponent<ObjectPool>().GetPooledObject();
        // The vaccine is aimed and placed before it is activated, so its first active frame
        // already has its position and direction.
        vaccine.transform.position = player.transform.position + new Vector3(0, 2, 0);
        vaccine.GetComponent<Vaccine>().Shoot(Vector3.down);
        vaccine.SetActive(true);
        Run(0.2f);
        // 100 − 85: one vaccine takes 15.
        Assert.Equal(85, Health);
        Assert.True(player.audioSourceSoundPain.isPlaying && !vaccine.activeSelf);
    }

    [Fact]
    public void ATouchHurtsOnceAndHoldsTheEnemyForTwoSeconds()
    {
        // Spawned 1.1 units ahead, the enemy touches the player within two frames and takes 20.
        var enemy = Spawn(Enemy.Type.Dance, 0, 1.1f);
        Run(0.04f);
        Assert.Equal(80, Health);
        Assert.True(player.audioSourceSoundPain.isPlaying);
        enemy.transform.position = new Vector3(0, 1, 5);
        Run(0.5f);
        // A horizontal speed under 0.1, though the enemy is 5 units away, shows it is held after
        // the touch.
        Assert.True(Flat(enemy.rb.velocity, Vector3.zero) < 0.1f);
        enemy.transform.position = new Vector3(0, 1, 1.1f);
        Run(0.5f);
        // At 1.04 s after the touch, a second contact still does no harm.
        Assert.Equal(80, Health);
        enemy.transform.position = new Vector3(0, 1, 5);
        Run(1.1f);
        enemy.transform.position = new Vector3(0, 1, 1.1f);
        Run(0.04f);
        // 0.04 + 0.5 + 0.5 + 1.1 + 0.04 ≈ 2.14 s have passed since the touch, more than the hold,
        // so the new contact takes another 20.
        Assert.Equal(60, Health);
    }

    [Fact]
    public void ThePlayerTakesABobbingPickupByTriggerOrCollisionAndHeals()
    {
        var template = manager.spawners[0].enemyPrefabs[0].healthPrefab;
        var pickup = Object.Instantiate(template, new Vector3(0, 1, 3), Quaternion.identity);
        var solid = Object.Instantiate(template, new Vector3(0, 1, 6), Quaternion.identity);
        // A copy with a solid box checks the collision path next to the trigger path.
        solid.GetComponent<BoxCollider>().isTrigger = false;
        Run(0.5f);
        // The checks read the pickup's body, which bobs to about y 1.5 and turns until it faces
        // +x.
        Assert.InRange(pickup.body.position.y, 1.49f, 1.5f);
        Assert.InRange(pickup.body.forward.x, 0.99f, 1.01f);
        Engine.Set("<Keyboard>/w", 1);
        // At about 5 units a second, 0.4 s brings the player about 2 units forward, onto the
        // trigger pickup at z 3.
        Run(0.4f);
        Assert.True(pickup == null);
        Assert.Equal(120, Health);
        Assert.True(player.audioSourceSoundHeal.isPlaying);
        Run(0.6f);
        Assert.True(solid == null);
        // Each pickup adds 20, and health goes past its start of 100, to 140.
        Assert.Equal(140, Health);
    }

    [Fact]
    public void NoHealthOrAFallReloadsTheScene()
    {
        player.HealthDamage(120);
        Run(0.02f);
        // 120 damage from 100 leaves 0, not −20.
        Assert.Equal(0, Health);
        // The reload has already replaced the player: the old one reads as destroyed, and the new
        // one is found and starts at full health.
        Assert.True(player == null);
        var next = Object.FindObjectOfType<PlayerController>();
        Run(0.02f);
        Assert.Equal(100, next.playerHealthSlider.value);
        next.transform.position = new Vector3(0, -101, 0);
        Run(0.02f);
        Assert.True(next == null);
        Assert.Equal("DarkTest", Engine.scene);
    }

    [Fact]
    public void WithEveryTowerGoneTheEndLoads()
    {
        // Ten hits of 10 give each tower 100 damage.
        foreach (var tower in manager.spawners)
        {
            for (int i = 0; i < 10; i++)
                tower.HealthDamage(10, tower.transform.position);
        }
        // The end scene loads on the 200th frame, at 4 s, not one frame before.
        Run(3.98f);
        Assert.Equal("DarkTest", Engine.scene);
        Run(0.02f);
        Assert.Equal("TheEnd", Engine.scene);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void EscapeUnlocksTheCursorAndLoadsTheMainMenu()
    {
        Press("<Keyboard>/escape");
        Assert.Equal("MainMenu", Engine.scene);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void APoolHandsOutAnInactiveObjectReplacesADestroyedOneAndGrows()
    {
        var pool = player.objectPool;
        var first = pool.GetPooledObject();
        Assert.False(first.activeSelf);
        // Handing out an object leaves it inactive, so without activation the same one comes back.
        Assert.Same(first, pool.GetPooledObject());
        Object.Destroy(first);
        // After the deferred Destroy runs at the end of the frame, the pool still gives an
        // inactive object that is not null.
        Run(0.02f);
        var replacement = pool.GetPooledObject();
        Assert.True(replacement != null && !replacement.activeSelf);
        var handedOut = new HashSet<GameObject>();
        for (int i = 0; i < 20; i++)
        {
            var pooled = pool.GetPooledObject();
            pooled.SetActive(true);
            handedOut.Add(pooled);
        }
        Assert.Equal(20, handedOut.Count);
        var added = pool.GetPooledObject();
        // All 20 are active, so the next call returns an object not handed out before, which shows
        // the pool grows.
        Assert.DoesNotContain(added, handedOut);
        added.SetActive(false);
        Assert.Same(added, pool.GetPooledObject());
    }

    [Fact]
    public void SpawnsWaitThreeSecondsUnderFiveEnemiesFourFromFiveAndTwoMoreNearATower()
    {
        Run(4);
        // The first spawn comes at 4 s, and the next one not before 9 s: a 5 s gap while one or
        // two enemies are alive.
        Assert.Single(manager.currentEnemies);
        Run(4.98f);
        Assert.Single(manager.currentEnemies);
        Run(0.02f);
        Assert.Equal(2, manager.currentEnemies.Count);
        for (int i = 0; i < 3; i++)
            manager.currentEnemies.Add(Spawn(Enemy.Type.Dance, 100, -300));
        Run(5.98f);
        Assert.Equal(5, manager.currentEnemies.Count);
        Run(0.02f);
        // With five enemies the gap is 6 s.
        Assert.Equal(6, manager.currentEnemies.Count);
        // From six enemies there is no extra wait.
        Run(4);
        Assert.Equal(7, manager.currentEnemies.Count);
    }

    [Fact]
    public void OneSpawnCycleDropsEveryDeadTowerAndEnemy()
    {
        var dead = manager.spawners[0];
        for (int i = 0; i < 10; i++)
            dead.HealthDamage(10, dead.transform.position);
        for (int i = 0; i < 2; i++)
        {
            var enemy = Spawn(Enemy.Type.Dance, 0, -50);
            // Added by hand and destroyed at once, these stand as enemies that died but are still
            // listed.
            manager.currentEnemies.Add(enemy);
            Object.Destroy(enemy.gameObject);
        }
        Run(4);
        // One cycle at 4 s drops the dead tower and both destroyed enemies from the lists, rather
        // than only passing over them.
        Assert.Equal(2, manager.spawners.Count);
        var spawned = Assert.Single(manager.currentEnemies);
        // With the first tower gone, the former second tower is now index 0, and the new enemy
        // spawns beside it.
        Assert.True(Flat(spawned.transform.position, manager.spawners[0].transform.position) < 2.5f);
    }

    [Fact]
    public void TwerkAndSpasticSwitchOnAndOffAtTheirTwoDistances()
    {
        manager.gameObject.SetActive(false);
        var twerk = Spawn(Enemy.Type.Twerk, 0, 45);
        // The helper's result is the test here; 52 lies between the distances where throwing
        // starts and stops, so at 52 the enemy keeps whatever state it is already in.
        Assert.True(HoldAndWatchVaccines(twerk, new Vector3(0, 1, 45), 3.1f));
        Assert.True(HoldAndWatchVaccines(twerk, new Vector3(0, 1, 52), 3));
        Assert.False(HoldAndWatchVaccines(twerk, new Vector3(0, 1, 60), 3));
        Assert.False(HoldAndWatchVaccines(twerk, new Vector3(0, 1, 52), 3));

        var spastic = Spawn(Enemy.Type.Spastic, 0, 5);
        // Here the helper only pins the spastic enemy; its throw result is ignored. Both 15 and 20
        // are checked while moving away and again while coming back, so 15 keeps the state it came
        // in with.
        HoldAndWatchVaccines(spastic, new Vector3(0, 1, 5), 0.1f);
        Assert.Equal("AnimSpastic", spastic.animator.state);
        Assert.True(spastic.soundAttack.isPlaying);
        HoldAndWatchVaccines(spastic, new Vector3(0, 1, 15), 0.1f);
        Assert.Equal("AnimSpastic", spastic.animator.state);
        HoldAndWatchVaccines(spastic, new Vector3(0, 1, 20), 0.1f);
        Assert.Equal("AnimJump", spastic.animator.state);
        HoldAndWatchVaccines(spastic, new Vector3(0, 1, 15), 0.1f);
        Assert.Equal("AnimJump", spastic.animator.state);
    }

    [Fact]
    public void WalkDanceAndTwerkDropAPickupThreeTimesInTenAndASpasticBurstsSixVaccines()
    {
        // With seed 1 the next Range(0, 10) is 2, a drop; with seed 5 it is 3, none.
        foreach (var (type, seed, drops) in new[] { (Enemy.Type.Walk, 1, 1), (Enemy.Type.Dance, 5, 0), (Enemy.Type.Fly, 1, 0) })
        {
            var enemy = Spawn(type, 0, 20);
            int before = Object.FindObjectsOfType<Collectable>().Length;
            Random.InitState(seed);
            // 100 damage kills at once, and the count is taken before any frame runs, so a drop
            // must appear within the Damage call.
            enemy.Damage(100, enemy.transform.position, -Vector3.forward);
            Assert.Equal(before + drops, Object.FindObjectsOfType<Collectable>().Length);
        }
        var spastic = Spawn(Enemy.Type.Spastic, 0, 20);
        spastic.Damage(100, spastic.transform.position, -Vector3.forward);
        // A second hit in the same frame, before the deferred Destroy, kills no more.
        spastic.Damage(40, spastic.transform.position, -Vector3.forward);
        // The burst of six comes from the first kill alone.
        Assert.Equal(6, Object.FindObjectsOfType<Vaccine>().Length);
    }

    [Fact]
    public void ARagdollSinksAfterThirtySecondsOrGoesAtOnceFarFromThePlayer()
    {
        manager.gameObject.SetActive(false);
        foreach (var z in new[] { 10f, -10f })
        {
            var enemy = Spawn(Enemy.Type.Dance, 0, z);
            enemy.Damage(100, enemy.transform.position, -Vector3.forward);
        }
        Run(0.02f);
        var ragdolls = Object.FindObjectsOfType<EnemyRagdoll>();
        // Moved to z 81, far from the player, this ragdoll is gone after one frame.
        ragdolls[1].transform.position = new Vector3(0, 1, 81);
        Run(0.02f);
        Assert.True(ragdolls[1] == null);
        var ragdoll = ragdolls[0];
        Run(29.9f);
        // The box is still on at about 29.9 s after the kill and off by 30.1 s.
        Assert.True(ragdoll.GetComponent<BoxCollider>().enabled);
        Run(0.2f);
        float sinking = ragdoll.transform.position.y;
        Assert.False(ragdoll.GetComponent<BoxCollider>().enabled);
        Run(4.6f);
        // Over the next 4.6 s the ragdoll sinks more than 0.8 units with its box off.
        Assert.True(ragdoll.transform.position.y < sinking - 0.8f);
        Run(0.4f);
        // About 35 s after the kill, the sinking ragdoll is removed.
        Assert.True(ragdoll == null);
    }
}
