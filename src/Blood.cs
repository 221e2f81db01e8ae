/*
 * Plays two particle effects aimed along a given direction and switches its own GameObject off
 * once both have finished, so a pool that hands out inactive objects can reuse it.
 */
using UnityEngine;

public class Blood : MonoBehaviour
{
    public ParticleSystem bloodParticles1;
    public ParticleSystem bloodParticles2;

    private void OnEnable()
    {
        bloodParticles1.Play();
        bloodParticles2.Play();
    }

    public void PlayBlood(Vector3 direction)
    {
        gameObject.SetActive(true);
        bloodParticles1.transform.forward = direction;
        bloodParticles2.transform.forward = direction;
        bloodParticles1.Play();
        bloodParticles2.Play();
    }

    private void Update()
    {
        if (bloodParticles1 && bloodParticles2)
        {
            // IsAlive stays true while a system is still emitting or has live particles, so the
            // object turns off only when both effects are fully done.
            if (!bloodParticles1.IsAlive() && !bloodParticles2.IsAlive())
            {
                gameObject.SetActive(false);
            }
        }
    }
}
