/*
 * Keeps the car in place and scrolls the world past it. Travel is summed from the car's speed, and
 * every 40 units a random piece is spawned and the oldest removed. Every piece moves each frame at
 * the car's speed along negative z.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldLoader : MonoBehaviour
{
    [SerializeField]
    private float carSpeed;
    [SerializeField]
    private CarController car;

    [SerializeField]
    private WorldPiece[] worldPieces;
    [SerializeField]
    private Transform parent;
    
    [SerializeField]
    private List<WorldPiece> spawnedWorldPieces;
    
    private float _distanceTravelled = 0f;

    private void Update()
    {
        _distanceTravelled += car.currentSpeed * Time.deltaTime;
        if (_distanceTravelled >= 40f)
        {
            SpawnNewPiece();
            DeleteOldestPiece();
            
            // Subtracting 40 keeps the overshoot from that frame, so spawns keep pace with travel.
            _distanceTravelled -= 40f;
        }
        
        foreach (var piece in spawnedWorldPieces)
        {
            piece.SetSpeed(new Vector3(0, 0, -car.currentSpeed));
        }
    }

    private void SpawnNewPiece()
    {
        int index = Random.Range(0, worldPieces.Length);
        
        // Passing false places the piece by its prefab's local transform under the parent.
        var piece = Instantiate(worldPieces[index], this.parent, false);
        spawnedWorldPieces.Add(piece);   
    }

    private void DeleteOldestPiece()
    {
        // Removal only happens when more than two pieces exist, so at least two remain after it.
        if (spawnedWorldPieces.Count <= 2) return;
        
        var oldestPiece = spawnedWorldPieces[0];
        
        Destroy(oldestPiece.gameObject);
        spawnedWorldPieces.Remove(oldestPiece);
    }
}
