using System;
using UnityEngine;
using Xunit;

// The engine's stand-in is static, as Unity is: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene for each test and quits it after.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected const float Frame = 1f / 60f;

    protected readonly Scene scene = new();

    public void Dispose() => Engine.Quit();

    protected void RunUntil(Func<bool> done, float seconds)
    {
        float end = Time.time + seconds;
        while (!done())
        {
            Assert.True(Time.time < end, "timed out");
            scene.Wait(Frame);
        }
    }
}
