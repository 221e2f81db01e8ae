/*
 * Bobs the body up and down by up to 0.5 units around its starting position and spins it half a
 * turn per second about the vertical axis.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    public Transform body;

    private Vector3 startPosition;

    private void Start()
    {
        startPosition = body.position;
    }

    void Update()
    {
        body.position = startPosition + new Vector3(0, Mathf.Sin(Time.time * 3) * 0.5f, 0);

        body.Rotate(Vector3.up * 180 * Time.deltaTime);
    }
}
