/*
 * Checks the trails drawn on the window by pointer and click input. A press starts a trail whose
 * points follow the pointer, and a release stops adding points. Each point narrows over time and
 * then expires, and once the button is released an emptied trail is destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DefoggingTests : SceneTest
{
    [Fact]
    public void PressDrawsATrailOfPointsOnTheWindow()
    {
        scene.Send("Point", new Vector2(960f, 1080f));
        scene.Wait(Frame);
        Assert.Empty(scene.trails);
        scene.Send("Click", 1f);
        scene.Wait(Frame);
        var trail = Assert.Single(scene.trails);
        Assert.Equal(1, trail.positionCount);
        // At depth 10 the expected height is 10·tan(π/6), about 5.77.
        Assert.Equal(10f * System.MathF.Tan(System.MathF.PI / 6f), trail.GetPosition(0).y, 0.001f);
        Assert.Equal(10f, trail.GetPosition(0).z, 0.001f);

        // A 0.3-pixel move adds no point, but a 1-pixel move does, so a minimum spacing lies
        // between these two distances.
        scene.Send("Point", new Vector2(960.3f, 1080f));
        scene.Wait(Frame);
        Assert.Equal(1, trail.positionCount);
        scene.Send("Point", new Vector2(961f, 1080f));
        scene.Wait(Frame);
        Assert.Equal(2, trail.positionCount);

        // After a release, pointer moves add nothing; the next press starts a second trail and
        // leaves the first at 2 points.
        scene.Send("Click", 0f);
        scene.Send("Point", new Vector2(1200f, 500f));
        scene.Wait(Frame);
        Assert.Equal(2, trail.positionCount);
        scene.Send("Click", 1f);
        scene.Wait(Frame);
        Assert.Equal(new[] { 2, 1 }, scene.trails.Select(t => t.positionCount));
    }

    [Fact]
    public void PointsNarrowOverTheirLastSecondThenTheTrailGoes()
    {
        scene.Send("Click", 1f);
        scene.Wait(Frame);
        var trail = Assert.Single(scene.trails);
        scene.Wait(1f);
        scene.Send("Point", new Vector2(100f, 100f));
        scene.Wait(0.5f);
        // The first point is now 1.5 seconds old and is expected at about half width, while the
        // new point is at full width.
        Assert.Equal(new[] { 0f, 1f }, trail.widthCurve.keys.Select(k => k.time));
        Assert.Equal(0.5f, trail.widthCurve.keys[0].value, 0.05f);
        Assert.Equal(1f, trail.widthCurve.keys[1].value);
        Assert.Equal(0.125f, trail.widthMultiplier);

        // At 2.1 seconds the first point has expired; the second, about 1.1 seconds old, has
        // narrowed only slightly.
        scene.Wait(0.6f);
        Assert.Equal(1, trail.positionCount);
        Assert.InRange(trail.widthCurve.keys[0].value, 0.8f, 1f);
        scene.Wait(1f);
        Assert.Equal(0, trail.positionCount);
        // The button is still held, so moving the pointer adds a point to the same empty trail.
        scene.Send("Point", new Vector2(500f, 500f));
        scene.Wait(Frame);
        Assert.Equal(1, trail.positionCount);
        scene.Send("Click", 0f);
        scene.Wait(2.1f);
        Assert.Empty(scene.trails);
        // The destroyed trail compares as false.
        Assert.False(trail);
    }
}
