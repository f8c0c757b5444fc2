/*
 * Moves a Rigidbody player along the z axis from horizontal input and handles a jump whose height
 * depends on how long the button is held. Input callbacks only store values. Update writes the
 * horizontal velocity, and FixedUpdate applies the jump impulse plus extra lift while the button
 * is held.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    private InputAction moveAction;
    private InputAction jumpAction;
    
    [SerializeField]
    private LayerMask floorLayer;
    
    private float groundRayLength = 0.2f; 

    [SerializeField]
    private float speed = 5f;
    private float currentVelocity = 0f;
    private float currentJump = 0f;
    private float jumpHeightForce = 1.5f;
    
    private Rigidbody rb;

    public bool IsPlayerGrounded => IsGrounded();

    private Vector3 groundRayStart = new Vector3(0, 0.1f, 0);

    bool isJumping = false;
    
    float extraHeightUsed = 0f;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        isJumping = false;
    }

    private void Update()
    {
        // Keeps the physics-driven vertical velocity, and positive horizontal input moves toward
        // negative z.
        rb.linearVelocity = new Vector3(0, rb.linearVelocity.y, -currentVelocity);
    }
    
    private void FixedUpdate()
    {
        // Adds 0.25 per physics step until about 0.1 seconds of holding have passed, roughly 5
        // steps at a 0.02 fixed step.
        if (isJumping && extraHeightUsed < 0.1f)
        {
            rb.AddForce(Vector3.up * 0.25f, ForceMode.VelocityChange);
            extraHeightUsed += Time.fixedDeltaTime;
        }
        
        rb.AddForce(Vector3.up * currentJump, ForceMode.VelocityChange);
        // Cleared after use so the impulse is applied only once.
        currentJump = 0f;
    }

    private bool IsGrounded()
    {
        Ray ray = new Ray(transform.position + groundRayStart, Vector3.down);
        Debug.DrawRay(transform.position + groundRayStart, Vector3.down, Color.red, 10f);
        
        // The ray starts 0.1 above the pivot and runs 0.2, so it reaches 0.1 below it.
        if (Physics.Raycast(ray, groundRayLength, floorLayer))
        {
            return true;
        }
        return false;
    }

    public void OnMove(InputValue inputValue)
    {
        currentVelocity = inputValue.Get<Vector2>().x * speed;
    }

    public void OnJump(InputValue inputValue)
    {
        if (!isJumping && inputValue.isPressed && IsGrounded())
        {
            extraHeightUsed = 0f;
            currentJump = jumpHeightForce;
        }
        
        // A release ends the extra height of the jump, so a later press in the air adds none.
        if (!inputValue.isPressed) extraHeightUsed = 0.1f;
        isJumping = inputValue.isPressed;
    }
}
