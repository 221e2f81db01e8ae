/*
 * Body left behind by a dead enemy: Kill launches it with an impulse, and Update later sinks and
 * removes it, or removes it at once when it is more than 80 units from the player.
 */
using UnityEngine;

public class EnemyRagdoll : MonoBehaviour
{
    public Rigidbody rb;
    float maxLifeTime = 120;
    GameObject player;
    public AudioSource soundDeath;
    float lifeTime;
    bool removing;

    public void Kill(Vector3 throwDirection, GameObject playerObject)
    {
        rb.isKinematic = false;
        rb.AddForce(throwDirection, ForceMode.Impulse);
        player = playerObject;
        soundDeath.Play();
    }

    private void Update()
    {
        // player is set only by Kill, so none of this runs before the ragdoll is launched.
        if(player != null)
        {
            if ((transform.position - player.transform.position).magnitude > 80)
            {
                Destroy(gameObject);
            }

            // lifeTime runs four times faster than real time, so the limit of 120 is reached after
            // 30 s. The extra 20 takes 5 s more, during which the body sinks by 1 unit.
            lifeTime += Time.deltaTime * 4;
            if(lifeTime > maxLifeTime)
            {
                if (!removing)
                {
                    // The flag makes the body kinematic and turns off its colliders just once, so
                    // it can sink through the ground.
                    removing = true;
                    rb.isKinematic = true;

                    var colliders = GetComponentsInChildren<Collider>();
                    foreach (var collider in colliders)
                    {
                        collider.enabled = false;
                    }
                }

                if(lifeTime > maxLifeTime+20)
                {
                    Destroy(gameObject);
                }
            }

            if(removing)
            {
                transform.position -= Vector3.up * 0.2f * Time.deltaTime;
            }
        }
    }
}
