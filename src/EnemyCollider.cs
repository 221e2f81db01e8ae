/*
 * Passes damage from a hit child collider on to its Enemy, and when the player enters its trigger,
 * asks the Enemy to pause and hurt the player.
 */
using UnityEngine;

public class EnemyCollider : MonoBehaviour
{
    public Enemy enemy;

    public void Damage(float damageAmount, Vector3 contactPoint, Vector3 contactDirection)
    {
        enemy.Damage(damageAmount, contactPoint, contactDirection);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            enemy.Pause(other.gameObject);   
        }
    }
}
