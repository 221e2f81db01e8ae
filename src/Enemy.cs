/*
 * Drives one enemy: it pushes its rigidbody toward the player, changes behaviour by type and
 * distance, fires pooled Vaccine projectiles on a timer, and takes damage until it dies. Awake
 * sets the starting animation and attack flag from enemyType and starts Attack, which reads those
 * flags and the distanceToPlayer that Update refreshes every frame. Hits arrive through
 * EnemyCollider, and each one spawns blood from a second pool. Death swaps the enemy for a
 * ragdoll, may drop a health pickup, and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour
{
    public enum Type
    {
        Walk,
        Dance, //AnimDance
        Fly,   //AnimFly
        Twerk, //AnimTwerk
        Spastic //AnimJump
    }
    public Type enemyType;
    public Rigidbody rb;

    public GameObject canvas;
    GameObject player;
    ObjectPool objectPool;
    ObjectPool objectPoolBlood;
    /// <summary>
    /// A Spastic enemy fires one projectile along each of these six vectors when it dies.
    /// </summary>
    Vector3[] throwDirections = new Vector3[]
    {
        new Vector3(1, 1, 0), // Right
        new Vector3(-1, 1, 0), // Left
        new Vector3(1, 1, -1), // Front-right
        new Vector3(-1, 1, -1), // Front-left
        new Vector3(0, 1, 1), // Back
        new Vector3(0, 1, -1)  // Front
    };
    Vector3 lookDirection;

    public float maxHealth = 100.0f;
    public float health = 100.0f;

    public Slider healthSlider;

    public float speed = 2.0f;
    public float attackDelay = 3.0f;
    public Transform bulletSpawn;

    public EnemyRagdoll enemyRagdoll;

    public Animator animator;
    public Transform body;
    public Transform feet;

    bool isJumping = false;
    bool isThrowing = false;
    bool isShooting = false;
    bool isTwerking = false;
    bool isSpastic = false;
    bool isPaused = false;

    Vector3 distanceToPlayer;
    float enemySpeed;
    public Collectable healthPrefab;

    int layerMask;

    public AudioSource soundWalk;
    public AudioSource soundGrowl;
    public AudioSource soundAttack;

    bool isCloseToPlayer = false;

    private void Awake()
    {
        player = FindObjectOfType<PlayerController>().gameObject;

        health = maxHealth;

        var objectPoolGameObject = GameObject.FindGameObjectWithTag("ObjectPoolEnemy");
        objectPool = objectPoolGameObject?.GetComponent<ObjectPool>();

        var objectPoolBloodGameObject = GameObject.FindGameObjectWithTag("ObjectPoolBlood");
        objectPoolBlood = objectPoolBloodGameObject?.GetComponent<ObjectPool>();

        switch(enemyType)
        {
            // Walk plays the dance animation too and is the only type that throws; Fly is the only
            // type that shoots in bursts.
            case Type.Walk:
                animator.Play("AnimDance");
                isThrowing = true;
                break;
            case Type.Dance:
                animator.Play("AnimDance");
                break;
            case Type.Fly:
                animator.Play("AnimFly");
                isShooting = true;
                break;
            case Type.Twerk:
                animator.Play("AnimTwerk");
                break;
            case Type.Spastic:
                animator.Play("AnimJump");
                break;
        }

        // The mask covers every layer except 11, so the Spastic ground check never treats layer 11
        // as ground.
        layerMask = 1 << 11;
        layerMask = ~layerMask;

        StartCoroutine(Attack());
    }

    void Update()
    {
        if (transform.position.y < -100) { Destroy(gameObject); }

        // Cancels the horizontal velocity on each paused frame but keeps the vertical part, so
        // gravity still acts.
        if (isPaused)
        {
            rb.velocity = new Vector3(0, rb.velocity.y, 0);
        }

        lookDirection = (transform.position - player.transform.position).normalized;

        canvas.transform.forward = lookDirection;

        distanceToPlayer = transform.position - player.transform.position;

        // Beyond 2 units the enemy is pushed toward the player across the ground: with speed 2 and
        // a 1/60 s frame, the push is about 3.3 along the heading, and smaller when the two are at
        // different heights because the y part is dropped.
        if (distanceToPlayer.magnitude > 2)
        {
            if (rb.velocity.magnitude < 20)
            {
                rb.AddForce(new Vector3(-lookDirection.x, 0.0f, -lookDirection.z) * 100 * speed * Time.deltaTime, ForceMode.Force);
            }
        }

        if(enemyType == Type.Spastic)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 15.0f);
        }
        else
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 10.0f);
        }

        // Twerk attacks turn on inside 50 units and off beyond 55; between the two the last state
        // is kept, so an enemy near one edge does not flicker.
        if (enemyType == Type.Twerk)
        {
            if (distanceToPlayer.magnitude < 50)
            {
                if (!isTwerking)
                {
                    isTwerking = true;
                }
            }
            else if(distanceToPlayer.magnitude > 55)
            {
                if (isTwerking)
                {
                    isTwerking = false;
                }
            }
        }

        if (enemyType == Type.Spastic)
        {
            // Autojump
            if (Physics.Raycast(feet.position, Vector3.down, 1f, layerMask) && rb.velocity.y < 0f)
            {
                if (rb.velocity.magnitude < 15)
                {
                    rb.AddForce(Vector3.up * 8, ForceMode.Impulse);
                    soundGrowl.Play();
                }
            }

            // Uses the same kind of band, with 10 and 18 units, but changes only the animation and
            // sound.
            if (distanceToPlayer.magnitude < 10)
            {
                if (!isSpastic)
                {
                    isSpastic = true;

                    soundAttack.Play();

                    animator.Play("AnimSpastic");
                }
            }
            else if (distanceToPlayer.magnitude > 18)
            {
                if (isSpastic)
                {
                    isSpastic = false;

                    animator.Play("AnimJump");
                }
            }
        }
    }

    /// <summary>
    /// -distanceToPlayer points from the enemy to the player, so with the player 10 units along +x
    /// the value passed is ((20,0,0)+(0,8,0))*5 = (100,40,0). Returns at once if no pool tagged
    /// ObjectPoolEnemy was found.
    /// </summary>
    void AttackThrow()
    {
        if (objectPool == null)
            return;

        var bullet = objectPool.GetPooledObject();
        if (bullet != null)
        {
            bullet.transform.position = bulletSpawn.position;
            var vaccine = bullet.GetComponent<Vaccine>();
            vaccine.Shoot((-distanceToPlayer * 2 + new Vector3(0, 8, 0)) * 5);
            bullet.SetActive(true);
        }
    }

    void AttackShoot()
    {
        if (objectPool == null)
            return;

        var bullet = objectPool.GetPooledObject();
        if (bullet != null)
        {
            bullet.transform.position = bulletSpawn.position;
            var vaccine = bullet.GetComponent<Vaccine>();
            vaccine.Shoot((-distanceToPlayer * 2 + new Vector3(0,8,0)) * 5);
            bullet.SetActive(true);
        }
    }

    /// <summary>
    /// The same as AttackThrow but with an upward part of 12 instead of 8.
    /// </summary>
    void AttackTwerk()
    {
        if (objectPool == null)
            return;

        var bullet = objectPool.GetPooledObject();
        if (bullet != null)
        {
            bullet.transform.position = bulletSpawn.position;
            var vaccine = bullet.GetComponent<Vaccine>();
            vaccine.Shoot((-distanceToPlayer * 2 + new Vector3(0, 12, 0)) * 5);
            bullet.SetActive(true);
        }
    }

    /// <summary>
    /// Ignores where the player is: each vector is scaled by 0.2 and raised by 0.1, so Right
    /// (1,1,0) becomes (0.2,0.3,0).
    /// </summary>
    void SpasticDeath()
    {
        if (objectPool == null)
            return;

        foreach (Vector3 point in throwDirections)
        {
            var bullet = objectPool.GetPooledObject();
            if (bullet != null)
            {
                bullet.transform.position = bulletSpawn.position;
                var vaccine = bullet.GetComponent<Vaccine>();
                vaccine.Shoot(point * 0.2f + new Vector3(0, 0.1f, 0));
                bullet.SetActive(true);
            }
        }
    }

    void AttackSpastic()
    {
        if (objectPool == null)
            return;

        var bulletGameObject = objectPool.GetPooledObject();
        if (bulletGameObject != null)
        {
            bulletGameObject.transform.position = bulletSpawn.position;
            var vaccine = bulletGameObject.GetComponent<Vaccine>();
            vaccine.Shoot((-distanceToPlayer * 2 + new Vector3(0, 12, 0)) * 5);
            bulletGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// isPaused blocks repeat calls until PauseTimer clears it, so each enemy deals this 20 damage
    /// at most once every 2 seconds.
    /// </summary>
    public void Pause(GameObject playerObject)
    {
        if (!isPaused)
        {
            isPaused = true;
            playerObject.GetComponent<PlayerController>()?.HealthDamage(20);
            StartCoroutine(PauseTimer());
        }
    }

    public IEnumerator PauseTimer()
    {
        yield return new WaitForSeconds(2.0f);
        isPaused = false;
    }

    /// <summary>
    /// The flags are checked in order within one cycle, and a Fly burst adds 0.3 s to its cycle.
    /// Dance and Spastic enemies set none of the three flags, so this loop fires nothing for them.
    /// </summary>
    public IEnumerator Attack()
    {
        while (true)
        {
            yield return new WaitForSeconds(attackDelay);

            if (isThrowing)
            {
                AttackThrow();
            }
            if (isShooting)
            {
                yield return new WaitForSeconds(0.1f);
                AttackShoot();
                yield return new WaitForSeconds(0.1f);
                AttackShoot();
                yield return new WaitForSeconds(0.1f);
                AttackShoot();
            }
            if (isTwerking)
            {
                AttackSpastic();
            }
        }
    }

    public void Damage(float damageAmount, Vector3 contactPoint, Vector3 contactDirection)
    {
        health -= damageAmount;
        healthSlider.value = health;

        // Destroy is deferred to the end of the frame, so the blood below still spawns on a
        // killing hit. Only the hit that takes health to 0 kills, so another hit before the
        // Destroy does not run Death again.
        if(health <= 0 && health + damageAmount > 0)
        {
            // Example: at 30 health a hit of 40 gives -10, and -10 + 40 > 0, so Death runs; a
            // second hit of 40 gives -50, and -50 + 40 is not above 0.
            healthSlider.value = 0;
            Death();
        }

        var bloodGameObject = objectPoolBlood.GetPooledObject();
        if (bloodGameObject != null)
        {
            // Bullet passes its unnormalized reversed direction, so this offset from the contact
            // point grows with the length of that vector.
            bloodGameObject.transform.position = contactPoint + contactDirection*0.5f;
            var blood = bloodGameObject.GetComponent<Blood>();
            blood?.PlayBlood(contactDirection);
        }
    }

    public void Death()
    {
        var ragdoll = Instantiate(enemyRagdoll, body.position, body.rotation);
        // lookDirection points from the player to the enemy, so the ragdoll is thrown away from
        // the player and upward: (1,0,0) gives an impulse of (100,100,0).
        ragdoll.Kill((lookDirection + Vector3.up) * 100,player);

        if (enemyType == Type.Dance || enemyType == Type.Twerk || enemyType == Type.Walk)
        {
            // With ints, Range(0, 10) returns 0 to 9, so 3 of the 10 values drop a health pickup,
            // a 30% chance.
            if (Random.Range(0, 10) < 3)
            {
                Instantiate(healthPrefab, body.position + Vector3.up * 2, body.rotation);
            }
        }

        if (enemyType == Type.Spastic)
        {
            SpasticDeath();
        }

        Destroy(gameObject);
    }
}
