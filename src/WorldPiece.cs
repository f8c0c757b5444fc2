/*
 * Moves this object each frame by a velocity, in units per second, that other code sets.
 */
using UnityEngine;

public class WorldPiece : MonoBehaviour
{
    [SerializeField]
    private Vector3 speed;

    public void SetSpeed(Vector3 newSpeed)
    {
        this.speed = newSpeed;
    }
    
    private void Update()
    {
        transform.position += speed * Time.deltaTime;
    }
}
