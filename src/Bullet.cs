/*
 * Moves a projectile in a straight line each frame along the direction Shoot stored. On the first
 * collision or trigger contact it damages an enemy or a spawner, then deactivates itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    Vector3 direction;
    public Transform body;
    public Rigidbody rb;
    public float speed = 20.0f;

    void Start()
    {

    }

    public void Shoot(Vector3 goal)
    {
        rb.velocity = Vector3.zero;

        // The goal is not normalized, so it sets speed as well as heading: goal (1,0,0) gives
        // direction (1,0.1,0), about 20.1 units per second at speed 20.
        direction = goal + new Vector3(0, 0.1f, 0);

        body.transform.forward = direction.normalized;
    }

    void Update()
    {
        if (transform.position.y < -100) { gameObject.SetActive(false); }

        body.transform.forward = direction.normalized;

        transform.position += direction * speed * Time.deltaTime;

        // Also deactivates when something on layer 9 lies within 3 units ahead along the
        // direction.
        var raycast = Physics2D.Raycast(transform.position, direction, 3f, 1 << 9);
        
        if (raycast.collider != null)
        {
            gameObject.SetActive(false);
        }
    }

    private void FixedUpdate()
    {
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Enemy"))
        {
            // The reversed travel direction is passed on and used to aim the blood effect.
            other.gameObject.GetComponent<EnemyCollider>()?.Damage(40, other.contacts[0].point, -direction);
        }
        if (other.gameObject.CompareTag("Spawner"))
        {
            other.gameObject.GetComponent<Spawner>()?.HealthDamage(10, other.contacts[0].point);
        }

        // Runs after any collision, whether tagged or not.
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Enemy"))
        {
            other.gameObject.GetComponent<EnemyCollider>()?.Damage(40, transform.position, -direction);
        }
        if (other.gameObject.CompareTag("Spawner"))
        {
            other.gameObject.GetComponent<Spawner>()?.HealthDamage(10, transform.position);
        }

        gameObject.SetActive(false);
    }
}
