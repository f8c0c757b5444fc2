// Stand-in for the Unity engine, not Unity's code: the frame loop that calls the scripts, the
// clock and the SynchronizationContext that awaits resume on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The host's frame loop. Each frame calls Awake then Start on what is new, runs the fixed
    /// steps, Update, the continuations posted before the pump, then the frame's Destroys.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> _scene = new();
        private static readonly List<GameObject> _toDestroy = new();
        private static readonly List<(float time, TaskCompletionSource done)> _timers = new();
        private static readonly FrameContext _context = new();
        private static float _fixedTime;

        public static void Frame(float deltaTime)
        {
            Enter();
            foreach (var component in ActiveComponents().Where(c => !c._awoken))
            {
                component._awoken = true;
                Send(component, "Awake");
            }
            foreach (var component in ActiveComponents().Where(c => c._awoken && !c._started))
            {
                component._started = true;
                Send(component, "Start");
            }

            Time.time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (var timer in _timers.Where(t => t.time <= Time.time).ToArray())
            {
                _timers.Remove(timer);
                timer.done.SetResult();
            }

            _fixedTime += deltaTime;
            while (_fixedTime >= Time.fixedDeltaTime)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Call("FixedUpdate");
                foreach (var body in Components<Rigidbody>())
                {
                    body.Step(Time.fixedDeltaTime);
                }
            }
            Call("Update");
            _context.Pump();

            foreach (var obj in _toDestroy.ToArray())
            {
                Remove(obj);
            }
            _toDestroy.Clear();
        }

        /// <summary>
        /// Destroys the whole scene and resets the clock, so that a new scene can be built.
        /// </summary>
        public static void Quit()
        {
            foreach (var obj in _scene.ToArray())
            {
                Remove(obj);
            }
            _toDestroy.Clear();
            _timers.Clear();
            _context.Clear();
            _fixedTime = 0f;
            Time.time = 0f;
            Time.deltaTime = 0f;
            RenderSettings.skybox = null;
        }

        /// <summary>
        /// Sets a serialized field by name, as loading a scene does.
        /// </summary>
        public static void SetField(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// The components of type T on the active objects of the scene, in the order they were made.
        /// </summary>
        public static T[] Components<T>() => ActiveComponents().OfType<T>().ToArray();

        internal static void Add(GameObject obj) => _scene.Add(obj);

        internal static void Destroy(GameObject obj) => _toDestroy.Add(obj);

        internal static Task Wait(float seconds)
        {
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _timers.Add((Time.time + seconds, done));
            return done.Task;
        }

        /// <summary>
        /// Makes the engine's context current, so that what the scripts await resumes in the frame loop.
        /// </summary>
        internal static void Enter() => SynchronizationContext.SetSynchronizationContext(_context);

        /// <summary>
        /// Calls a message, private or public, as Unity finds it by name; a component without it is
        /// left alone.
        /// </summary>
        internal static void Send(Component component, string message, params object[] args)
        {
            var method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static Component[] ActiveComponents() =>
            _scene.Where(o => o.activeSelf).SelectMany(o => o._components).ToArray();

        private static void Call(string message)
        {
            foreach (var component in ActiveComponents())
            {
                if (component._started && component.gameObject.activeSelf)
                {
                    Send(component, message);
                }
            }
        }

        private static void Remove(GameObject obj)
        {
            if (!_scene.Remove(obj)) return;
            foreach (var component in obj._components)
            {
                if (component._awoken) Send(component, "OnDestroy");
                component._destroyed = true;
            }
            obj._destroyed = true;
        }

        private sealed class FrameContext : SynchronizationContext
        {
            private List<(SendOrPostCallback callback, object state)> _posted = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (this)
                {
                    _posted.Add((d, state));
                }
            }

            /// <summary>
            /// Runs what was posted before this call; what those post in turn waits for the next frame.
            /// </summary>
            public void Pump()
            {
                List<(SendOrPostCallback callback, object state)> posted;
                lock (this)
                {
                    posted = _posted;
                    _posted = new();
                }
                foreach (var (callback, state) in posted)
                {
                    callback(state);
                }
            }

            public void Clear()
            {
                lock (this)
                {
                    _posted.Clear();
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Awaitable
    {
        /// <summary>
        /// Completes once the game clock has run the given seconds, resuming in the frame loop.
        /// </summary>
        public static Task WaitForSecondsAsync(float seconds) => Engine.Wait(seconds);
    }
}
