/*
 * Sends Move and Jump input to the player sphere and checks its position, its grounded flag and
 * the animator booleans, and that the character model follows it. The Jump helper sends the
 * presses in one frame, runs two seconds and returns the peak height. It also asserts that the
 * sphere ends grounded on the floor.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    private Vector3 position => scene.player.transform.position;

    [Fact]
    public void MoveRunsAlongZAndKeepsFalling()
    {
        // The sphere starts 1 unit above the floor and must have landed at 0 within a second.
        scene.player.transform.position = new Vector3(0f, 1f, 0f);
        scene.Send("Move", new Vector2(1f, 0f));
        scene.Wait(1f);
        Assert.Equal(0f, position.y);
        // A move input of +1 on x runs along negative z at 5 units per second, so one second gives
        // -5.
        Assert.Equal(-5f, position.z, 0.1f);
        scene.Send("Move", new Vector2(-1f, 0f));
        scene.Wait(1f);
        Assert.Equal(0f, position.z, 0.1f);
        // After a zero input the position must hold exactly, with no drift.
        scene.Send("Move", new Vector2(0f, 0f));
        scene.Wait(Frame);
        float z = position.z;
        scene.Wait(0.5f);
        Assert.Equal(z, position.z);
    }

    [Fact]
    public void JumpsOnlyFromTheFloorAndHigherWhileHeld()
    {
        // One frame lets the sphere register as grounded before the first jump.
        scene.Wait(Frame);
        float tap = Jump(1f, 0f);
        float held = Jump(1f);
        Assert.True(tap > 0.1f);
        Assert.True(held > tap + 0.05f);
        // Sending 1 again while the button is still held gives no jump.
        Assert.Equal(0f, Jump(1f));

        scene.Send("Jump", 0f);
        scene.Send("Jump", 1f);
        scene.Send("Jump", 0f);
        // The press and release trigger a jump; a press once airborne must not lift the sphere
        // higher than a tap.
        RunUntil(() => !scene.playerController.IsPlayerGrounded, 0.3f);
        Assert.InRange(Jump(1f), 0f, tap + 0.01f);
    }

    [Fact]
    public void AnimatorRunsAboveTheDeadZoneAndJumpFollowsGrounded()
    {
        // An input of 0.005 is inside the dead zone, so moving stays false, and jump is true while
        // the sphere is grounded.
        scene.Send("Move", new Vector2(0.005f, 0f));
        scene.Wait(Frame);
        Assert.False(scene.animator.GetBool("moving"));
        Assert.True(scene.animator.GetBool("jump"));
        scene.Send("Move", new Vector2(-1f, 0f));
        scene.Send("Jump", 1f);
        scene.Wait(0.2f);
        Assert.True(scene.animator.GetBool("moving"));
        Assert.False(scene.animator.GetBool("jump"));
    }

    [Fact]
    public void CharacterFollowsTheSphere()
    {
        scene.Send("Move", new Vector2(1f, 0f));
        scene.Send("Jump", 1f);
        scene.Wait(0.3f);
        Assert.Equal(position, scene.character.transform.position);
        // Rules out both positions simply sitting at the origin.
        Assert.NotEqual(new Vector3(), position);
    }

    /// <summary>
    /// Sends the presses, runs two seconds and returns the highest point; the sphere rests on the
    /// floor after.
    /// </summary>
    private float Jump(params float[] presses)
    {
        // All presses are sent in the same frame, before any time passes.
        foreach (float press in presses)
        {
            scene.Send("Jump", press);
        }
        float peak = 0f;
        // 120 frames at 1/60 second is two seconds; because the peak starts at 0, a press that
        // never lifts the sphere returns 0.
        for (int frame = 0; frame < 120; frame++)
        {
            scene.Wait(Frame);
            peak = System.MathF.Max(peak, position.y);
        }
        Assert.Equal(0f, position.y);
        Assert.True(scene.playerController.IsPlayerGrounded);
        return peak;
    }
}
