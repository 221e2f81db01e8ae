using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene "DarkTest" as its scene file would hold it, built in code for the engine stand-in and
/// wired the way the scripts read it. Every number of the scene is here. Layers as the scripts'
/// masks imply: player 10, enemy bodies 11, player bullets 12, vaccines 13, the rest 0.
/// </summary>
public static class DarkTest
{
    // The player starts at (0, 1, 0) facing +z; the nearest tower is 45 degrees to the right once
    // it has walked 10 units.
    static readonly Vector3[] towerPositions = { new Vector3(20, 5, 30), new Vector3(0, 5, 60), new Vector3(-50, 5, 60) };

    public static void Register()
    {
        Engine.Register("DarkTest", Build);
    }

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0, int layer = 0, string tag = "Untagged")
    {
        var made = new GameObject(name) { layer = layer, tag = tag };
        made.transform.SetParent(parent);
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static T Make<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component, new()
    {
        return Make(name, parent, x, y, z).AddComponent<T>();
    }

    static void Box(GameObject owner, float x, float y, float z, bool trigger = false)
    {
        var box = owner.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        box.isTrigger = trigger;
    }

    static Rigidbody Body(GameObject owner, bool kinematic = false, float mass = 1)
    {
        var body = owner.AddComponent<Rigidbody>();
        body.isKinematic = kinematic;
        body.mass = mass;
        return body;
    }

    static ObjectPool Pool(string name, string tag, GameObject template)
    {
        var pool = Make(name, null).AddComponent<ObjectPool>();
        pool.gameObject.tag = tag;
        pool.pooledObject = template;
        return pool;
    }

    static void Build()
    {
        // The ground's top is y = 0.
        Box(Make("Ground", null, y: -1), 1000, 2, 1000);

        // Templates sit under an inactive root: they never run, and Instantiate gives active copies.
        var templates = Make("Templates", null);
        templates.SetActive(false);

        var bullet = Make<Bullet>("Bullet", templates.transform);
        bullet.gameObject.layer = 12;
        bullet.rb = Body(bullet.gameObject, kinematic: true);
        Box(bullet.gameObject, 1, 1, 1, trigger: true);
        bullet.body = Make("Body", bullet.transform).transform;

        var vaccine = Make<Vaccine>("Vaccine", templates.transform);
        vaccine.gameObject.layer = 13;
        vaccine.rb = Body(vaccine.gameObject);
        Box(vaccine.gameObject, 0.3f, 0.3f, 0.3f);
        vaccine.body = Make("Body", vaccine.transform).transform;

        var blood = Make<Blood>("Blood", templates.transform);
        blood.bloodParticles1 = Make<ParticleSystem>("Particles1", blood.transform);
        blood.bloodParticles2 = Make<ParticleSystem>("Particles2", blood.transform);

        var collectable = Make<Collectable>("Collectable", templates.transform);
        collectable.gameObject.tag = "Collectable";
        Box(collectable.gameObject, 2, 3, 2, trigger: true);
        collectable.body = Make("Body", collectable.transform).transform;

        // Heavy, so that the death throw moves it about a unit a second.
        var ragdoll = Make<EnemyRagdoll>("EnemyRagdoll", templates.transform);
        ragdoll.rb = Body(ragdoll.gameObject, kinematic: true, mass: 100);
        Box(ragdoll.gameObject, 1, 1, 1);
        ragdoll.soundDeath = ragdoll.gameObject.AddComponent<AudioSource>();

        var enemies = new List<Enemy>();
        foreach (Enemy.Type type in System.Enum.GetValues(typeof(Enemy.Type)))
        {
            var enemy = Make<Enemy>("Enemy" + type, templates.transform);
            enemy.gameObject.layer = 11;
            enemy.enemyType = type;
            // Mass 2 closes in at 2 units a second squared, so that their vaccines, which carry
            // about 8 units, can reach the player.
            enemy.rb = Body(enemy.gameObject, mass: 2);
            Box(enemy.gameObject, 1, 1, 1);
            // The hit box on layer 0, so that bullets reach it, a little larger than the body.
            var hitBox = Make<EnemyCollider>("HitBox", enemy.transform);
            hitBox.gameObject.tag = "Enemy";
            hitBox.enemy = enemy;
            Box(hitBox.gameObject, 1.4f, 1.4f, 1.4f, trigger: true);
            enemy.canvas = Make("Canvas", enemy.transform, y: 1);
            enemy.healthSlider = enemy.canvas.AddComponent<Slider>();
            enemy.healthSlider.value = 100;
            enemy.bulletSpawn = Make("BulletSpawn", enemy.transform, y: 1.5f).transform;
            enemy.body = Make("Body", enemy.transform).transform;
            enemy.feet = Make("Feet", enemy.transform, y: -0.5f).transform;
            enemy.animator = enemy.body.gameObject.AddComponent<Animator>();
            enemy.soundWalk = enemy.gameObject.AddComponent<AudioSource>();
            enemy.soundGrowl = enemy.gameObject.AddComponent<AudioSource>();
            enemy.soundAttack = enemy.gameObject.AddComponent<AudioSource>();
            enemy.enemyRagdoll = ragdoll;
            enemy.healthPrefab = collectable;
            enemies.Add(enemy);
        }

        var bulletPool = Pool("BulletPool", "Untagged", bullet.gameObject);
        Pool("VaccinePool", "ObjectPoolEnemy", vaccine.gameObject);
        Pool("BloodPool", "ObjectPoolBlood", blood.gameObject);

        // Move scales speed by fixedDeltaTime, so 250 walks 5 units a second; a jump starts at 6
        // units a second.
        var player = Make<PlayerController>("Player", null, y: 1);
        player.gameObject.layer = 10;
        player.gameObject.tag = "Player";
        Body(player.gameObject);
        Box(player.gameObject, 1, 2, 1);
        player.speed = 250;
        player.sprintModifier = 1.5f;
        player.jumpForce = 300;
        player.player = player.playerBody = player.transform;
        player.cam = Make<Camera>("Camera", player.transform, y: 0.6f).transform;
        // The gun's muzzle is in front of the player's box.
        player.bulletSpawn = Make("BulletSpawn", player.cam, 0.3f, -0.2f, 1.5f).transform;
        player.bulletSpawnDir = Make("BulletSpawnDir", player.cam, 0.3f, -0.2f, 3).transform;
        player.groundDetector = Make("GroundDetector", player.transform, y: -0.9f).transform;
        player.weaponAnimator = Make<Animator>("Weapon", player.cam, 0.3f, -0.2f, 0.5f);
        player.muzzleParticles = Make<ParticleSystem>("Muzzle", player.weaponAnimator.transform, z: 0.5f);
        player.objectPool = bulletPool;
        var hud = Make("HUD", null);
        player.playerHealthSlider = Make<Slider>("Health", hud.transform);
        player.textSignal = Make<TextMeshProUGUI>("Signal", hud.transform);
        player.textSpawners = Make<TextMeshProUGUI>("Towers", hud.transform);
        player.audioSourceSoundShot1 = player.gameObject.AddComponent<AudioSource>();
        player.audioSourceSoundShot2 = player.gameObject.AddComponent<AudioSource>();
        player.audioSourceSoundJump = player.gameObject.AddComponent<AudioSource>();
        player.audioSourceSoundPain = player.gameObject.AddComponent<AudioSource>();
        player.audioSourceSoundHeal = player.gameObject.AddComponent<AudioSource>();
        player.audioSourceMove = player.gameObject.AddComponent<AudioSource>();
        player.audioSourceMusic = player.gameObject.AddComponent<AudioSource>();
        player.soundWalk = new AudioClip { name = "Walk" };
        player.soundRun = new AudioClip { name = "Run" };
        player.audioSourceMove.clip = player.soundWalk;

        var manager = Make<GameManager>("GameManager", null);
        manager.player = player;
        manager.spawners = new List<Spawner>();
        manager.closestSpawners = new List<Spawner>();
        manager.currentEnemies = new List<Enemy>();
        foreach (var at in towerPositions)
        {
            // 10 high from the ground; enemies appear at y 1.
            var tower = Make<Spawner>("Spawner", null, at.x, at.y, at.z);
            tower.gameObject.tag = "Spawner";
            Box(tower.gameObject, 4, 10, 4);
            tower.spawn = Make("Spawn", tower.transform, y: -4).transform;
            tower.rotator = Make("Rotator", tower.transform, y: 5).transform;
            tower.enemyPrefabs = enemies.ToArray();
            tower.spawnParticles = Make<ParticleSystem>("SpawnParticles", tower.transform, y: -4);
            tower.damageParticles = Make<ParticleSystem>("DamageParticles", tower.transform);
            tower.destroyParticles = Make<ParticleSystem>("DestroyParticles", tower.transform);
            tower.audioSourceSpawn = tower.gameObject.AddComponent<AudioSource>();
            tower.audioSourceDestroy = tower.gameObject.AddComponent<AudioSource>();
            tower.audioSourceDamage1 = tower.gameObject.AddComponent<AudioSource>();
            tower.audioSourceDamage2 = tower.gameObject.AddComponent<AudioSource>();
            manager.spawners.Add(tower);
        }
    }
}
