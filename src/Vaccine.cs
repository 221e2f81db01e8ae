/*
 * Launches a projectile via Shoot, keeps its body facing along its velocity, and deactivates it
 * when it falls far, when a short 2D ray ahead hits something, or on contact.
 */
using UnityEngine;

public class Vaccine : MonoBehaviour
{
    public float speed = 20f;
    private Vector3 direction;
    public Transform body;
    public Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void Shoot(Vector3 goal){
        // goal is used as a direction, lifted 0.1 on y; the raycast reuses this sum.
        direction = goal + new Vector3(0f, 0.1f, 0f);
        // Speed is always 10: goal (3,0,0) gives about (9.99,0.33,0).
        rb.velocity = direction.normalized * 10f;
    }

    // Update is called once per frame
    void Update()
    {
        if(transform.position.y < -100){
            this.gameObject.SetActive(false);
        }
        body.transform.up = rb.velocity.normalized;
        // The Vector3 arguments become Vector2, dropping z; the ray reaches 3 units.
        RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, direction, 3f, -14337);

        if (hitInfo.collider != null)
        {
            Debug.Log(hitInfo.collider.gameObject.name);
            this.gameObject.SetActive(false);
        }
        
    }


    void OnCollisionEnter(Collision other)
    {
        if(other.gameObject.CompareTag("Player")){
            other.gameObject.GetComponent<PlayerController>()?.HealthDamage(15.0f);
        }
        // Any contact deactivates it, not only the Player.
        this.gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player")){
            other.gameObject.GetComponent<PlayerController>()?.HealthDamage(15.0f);
        }
        this.gameObject.SetActive(false);
    }
}
