/*
 * Mirrors player input and ground contact into two Animator parameters, hashing their names once
 * so updates avoid string lookups.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CharacterAnimator : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private PlayerController playerController;
    
    private static readonly int Moving = Animator.StringToHash("moving");
    private static readonly int Jump = Animator.StringToHash("jump");

    public void OnMove(InputValue inputValue)
    {
        float value = inputValue.Get<Vector2>().x;
        // Horizontal input beyond ±0.01 counts as moving, a small dead zone.
        bool moving = value > 0.01f || value < -0.01f;
        
        animator.SetBool(Moving, moving);
    }

    private void Update()
    {
        animator.SetBool(Jump, playerController.IsPlayerGrounded);
    }
}
