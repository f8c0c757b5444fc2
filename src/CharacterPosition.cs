/*
 * Copies the sphere's world position onto the character every frame, leaving the character's
 * rotation untouched.
 */
using UnityEngine;

public class CharacterPosition : MonoBehaviour
{
    [SerializeField]
    private GameObject sphere;
    [SerializeField]
    private GameObject character;

    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        character.transform.position = sphere.transform.position;
    }
}
