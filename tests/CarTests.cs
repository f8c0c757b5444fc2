/*
 * Runs the car through one drive cycle and checks its speed, effects and tilt at each stage: it
 * accelerates, cruises, brakes at a stop, waits and drives off. A second test tracks the world
 * pieces that scroll toward the car and are replaced every 40 units. Time moves only through
 * scene.Wait and RunUntil.
 */
using UnityEngine;
using Xunit;

public class CarTests : SceneTest
{
    private float speed => scene.car.currentSpeed;

    [Fact]
    public void CarCruisesBrakesWaitsTheRedLightAndDrivesOff()
    {
        scene.Wait(1f);
        Assert.True(scene.driveFx.isPlaying);
        Assert.Equal(4f, speed, 0.1f);
        // The negative x component of the rotation while accelerating is compared with the
        // positive one after stopping.
        Assert.True(scene.car.transform.localRotation.x < 0f);

        bool cruising = false;
        while (!scene.driveStop.isPlaying)
        {
            // Once the speed first reaches 18.5, cruising stays true, so every later frame before
            // braking must stay within 18.5 to 21.5.
            if (cruising |= speed >= 18.5f) Assert.InRange(speed, 18.5f, 21.5f);
            // Fails the test if braking has not begun by 21 seconds, so the loop cannot run
            // forever.
            Assert.True(Time.time < 21f);
            scene.Wait(Frame);
        }
        Assert.InRange(Time.time, 5f, 21f);
        Assert.False(scene.driveFx.isPlaying);
        for (float previous = speed; speed > 0f; previous = speed)
        {
            scene.Wait(Frame);
            // Each frame takes 6 × 1/60 = 0.1 off the speed, clamped at zero; from 20 that is 200
            // frames, about 3.3 seconds.
            Assert.Equal(System.MathF.Max(previous - 6f * Frame, 0f), speed, 0.001f);
        }
        Assert.Equal(0f, speed);
        Assert.True(scene.car.transform.localRotation.x > 0f);

        float stopped = Time.time;
        RunUntil(() => scene.driveStart.isPlaying, 16f);
        Assert.InRange(Time.time - stopped, 2f, 15.1f);
        scene.Wait(0.9f);
        Assert.False(scene.driveFx.isPlaying);
        scene.Wait(0.2f);
        Assert.True(scene.driveFx.isPlaying);
        Assert.True(speed > 0f);
    }

    [Fact]
    public void WorldScrollsPastTheCarAndSpawnsAPieceEach40Units()
    {
        var placed = scene.pieces;
        float travelled = 0f;
        while (placed[0])
        {
            scene.Wait(Frame);
            // Adds the distance covered in each frame, using the speed read after the frame.
            travelled += speed * Frame;
            Assert.True(Time.time < 6f);
        }
        var pieces = scene.pieces;
        Assert.Equal(new[] { placed[1], pieces[1] }, pieces);
        Assert.InRange(travelled, 40f, 40.5f);
        // The second piece starts 40 units ahead and moves back by the distance travelled; after
        // 40.2 units it sits at z = -0.2.
        Assert.Equal(40f - travelled, placed[1].transform.position.z, 0.001f);
        Assert.Equal(new Vector3(0f, 0f, 40f), pieces[1].transform.position);
        Assert.Same(placed[1].transform.parent, pieces[1].transform.parent);

        // After the car has stopped, the world must not scroll and no piece may be added.
        RunUntil(() => scene.driveStop.isPlaying && speed == 0f, 30f);
        pieces = scene.pieces;
        var standing = new[] { pieces[0].transform.position, pieces[1].transform.position };
        scene.Wait(1.5f);
        Assert.Equal(pieces, scene.pieces);
        Assert.Equal(standing, new[] { pieces[0].transform.position, pieces[1].transform.position });
    }
}
