/*
 * An enemy spawner that takes damage, then sinks and removes itself when destroyed, and on request
 * instantiates a random enemy prefab just in front of itself on the side facing the player. Its
 * isActive flag gates damage and sinking.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public Transform spawn;
    public Transform rotator;
    public Enemy[] enemyPrefabs;
    GameManager gameManager;
    private int random;
    private GameObject player;
    private Vector3 spawnDirection;
    public ParticleSystem spawnParticles;
    public AudioSource audioSourceSpawn;
    public AudioSource audioSourceDestroy;
    public AudioSource audioSourceDamage1;
    public AudioSource audioSourceDamage2;
    private float health = 100;
    public ParticleSystem damageParticles;
    public ParticleSystem destroyParticles;
    private bool isDamaged;
    /// <summary>
    /// Set true in Start and false when health runs out; inactive spawners ignore damage and sink.
    /// </summary>
    [System.NonSerialized] public bool isActive = false;
    private void Start()
    {
        player = FindObjectOfType<PlayerController>().gameObject;
        isActive = true;
    }
    public void HealthDamage(float damage, Vector3 damageLocation)
    {
        // Once destroyed, further hits have no effect, so the destroy effects play only once.
        if (isActive == true)
        {
            health -= damage;
            if (health <= 0)
            {
                health = 0;
                isActive = false;
                destroyParticles.transform.position = damageLocation;
                destroyParticles.Play();
                audioSourceDestroy.Play();
            }
            else
            {
                damageParticles.transform.position = damageLocation;
                damageParticles.Play();
                // Alternates between the two damage sounds on each hit that does not destroy the
                // spawner.
                isDamaged = !isDamaged;
                if (isDamaged)
                    audioSourceDamage1.Play();
                else
                    audioSourceDamage2.Play();
            }
        }
    }
    private void Update()
    {
        if (!isActive)
        {
            // Sinks 10 units per second and is destroyed once below y -20.
            transform.position -= Vector3.up * 10 * Time.deltaTime;
            if (transform.position.y < -20)
                Destroy(gameObject);
        }
    }
    public Enemy SpawnEnemy()
    {
        // Unit vector from the spawner toward the player; the enemy appears 2 units and the
        // particles 4 units along it, keeping their own heights.
        spawnDirection = -(transform.position - player.transform.position).normalized;
        spawn.position = new Vector3(transform.position.x + spawnDirection.x * 2, spawn.position.y, transform.position.z + spawnDirection.z * 2);
        spawnParticles.transform.position = new Vector3(transform.position.x + spawnDirection.x * 4, spawnParticles.transform.position.y, transform.position.z + spawnDirection.z * 4);
        spawnParticles.Play();
        audioSourceSpawn.Play();
        // The int overload excludes the upper bound, so any prefab can be picked, but enemyPrefabs
        // must not be empty.
        random = Random.Range(0, enemyPrefabs.Length);
        var enemy = Instantiate(enemyPrefabs[random], spawn.position, spawn.rotation);
        return enemy;
    }
}
