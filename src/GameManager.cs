/*
 * Starts a round and runs two coroutines over a shared spawner list. Spawn keeps adding enemies
 * from the nearest active spawner at a pace set by the enemy count, and SpawnerSignal reports that
 * spawner's distance to the player five times a second. Only Spawn removes destroyed or inactive
 * spawners, and when none are left it loads the TheEnd scene. Each coroutine exits right away if
 * the list is empty when it first checks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    int maxEnemies = 12;
    int minEnemies = 6;
    int maxSpawnDistance = 400;
    int minSpawnDistance = 40;

    public PlayerController player;
    public List<Spawner> spawners;
    public List<Spawner> closestSpawners;
    public List<Enemy> currentEnemies;
    int random;

    void Start()
    {
        StartGame();
    }

    void Update()
    {

    }

    public void StartGame()
    {
        // Turns off physics contacts between layer 12 and layers 11 and 13 globally.
        Physics.IgnoreLayerCollision(12, 11);
        Physics.IgnoreLayerCollision(12, 13);

        player.AwakenPlayer();
        StartCoroutine(Spawn());
        StartCoroutine(SpawnerSignal());
    }

    public IEnumerator SpawnerSignal()
    {
        if (spawners.Count > 0)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.2f);

                Spawner bestSpawner = null;
                for (int i = 0; i < spawners.Count; i++)
                {
                    var spawner = spawners[i];
                    if (spawner != null && spawner.isActive)
                    {
                        if (bestSpawner == null ||
                            (spawner.transform.position - player.transform.position).magnitude < (bestSpawner.transform.position - player.transform.position).magnitude)
                        {
                            bestSpawner = spawner;
                        }
                    }
                }

                if (bestSpawner != null)
                {
                    // The distance is cut down to whole units, and the count still includes
                    // spawners that Spawn has not yet removed.
                    player.UpdateSignal((int)(bestSpawner.transform.position - player.transform.position).magnitude, spawners.Count);
                }
            }
        }
    }

    public IEnumerator Spawn()
    {
        yield return new WaitForSeconds(1.0f);

        if (spawners.Count > 0)
        {
            while (true)
            {
                // LoadScene does not stop this loop by itself; execution carries on into the wait
                // below.
                if (spawners.Count == 0)
                {
                    Cursor.lockState = CursorLockMode.None;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("TheEnd");
                }

                // The wait before each spawn grows with the enemy count: 3 s below 5, one more
                // second for each band of 5, and 7 s at 20 or more. The count can still include
                // destroyed enemies, since they are removed only after this wait.
                if (currentEnemies.Count < 5)
                {
                    yield return new WaitForSeconds(3f);
                }
                else if (currentEnemies.Count < 10)
                {
                    yield return new WaitForSeconds(4f);
                }
                else if (currentEnemies.Count < 15)
                {
                    yield return new WaitForSeconds(5f);
                }
                else if (currentEnemies.Count < 20)
                {
                    yield return new WaitForSeconds(6f);
                }
                else
                {
                    yield return new WaitForSeconds(7f);
                }

                Spawner bestSpawner = null;
                for (int i = 0; i < spawners.Count; i++)
                {
                    var spawner = spawners[i];
                    if (spawner != null && spawner.isActive)
                    {
                        if (bestSpawner == null ||
                            (spawner.transform.position - player.transform.position).magnitude < (bestSpawner.transform.position - player.transform.position).magnitude)
                        {
                            bestSpawner = spawner;
                        }
                    }
                    else
                    {
                        // Null or inactive spawners are dropped. The i-- keeps the loop from
                        // skipping the entry that moves into slot i, and each removal raises the
                        // cap by 3.
                        spawners.RemoveAt(i--);
                        maxEnemies += 3;
                    }
                }
                
                for (int i = 0; i < currentEnemies.Count; i++)
                {
                    // Destroyed enemies compare equal to null in Unity, so this removes the ones
                    // that were killed.
                    if (currentEnemies[i] == null)
                    {
                        currentEnemies.RemoveAt(i--);
                    }
                }

                if (currentEnemies.Count < maxEnemies)
                {
                    if(bestSpawner != null)
                    {
                        currentEnemies.Add(bestSpawner.SpawnEnemy());
                        var distance = (player.transform.position - bestSpawner.transform.position).magnitude;

                        // Adds a 2 s wait when the spawner is 400 or more units away, or under 40
                        // units away while there are fewer than 6 enemies. From 40 up to 400
                        // units, only the count-based wait applies.
                        if (distance < maxSpawnDistance)
                        {
                            if (distance < minSpawnDistance)
                            {
                                if (currentEnemies.Count < minEnemies)
                                {
                                    yield return new WaitForSeconds(2f);
                                }
                            }
                        }
                        else
                        {
                            yield return new WaitForSeconds(2f);
                        }
                    }
                }
            }
        }
    }
}
