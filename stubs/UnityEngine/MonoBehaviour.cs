// Stand-in for the Unity engine's script life cycle: MonoBehaviour messages, Invoke, coroutines,
// and the frame loop that the engine runs (FrameRunner, used by the host in place of the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal bool live => !destroyed && enabled && gameObject.activeInHierarchy;

        /// <summary>Calls the named method (any access) if the script has it.</summary>
        internal void Send(string methodName, params object[] args)
        {
            var key = (GetType(), methodName);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, a => a.GetType()), null);
                }
                methods[key] = method;
            }
            if (method != null)
            {
                FrameRunner.Call(() => method.Invoke(this, args));
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public void Invoke(string methodName, float time)
        {
            FrameRunner.invokes.Add(new FrameRunner.Invocation { target = this, method = methodName, due = Time.now + time });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            FrameRunner.invokes.Add(new FrameRunner.Invocation { target = this, method = methodName, due = Time.now + time, repeat = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            FrameRunner.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }

        /// <summary>Runs the routine to its first yield at once, then on later frames.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Nothing is returned here. Unity's StartCoroutine returns a Coroutine that can be
            // yielded or passed to StopCoroutine.
            StartCoroutine(routine, null);
        }

        public void StartCoroutine(string methodName)
        {
            // A name with no such method leaves method null, and the Invoke below then throws.
            // Unity logs an error instead of throwing.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            FrameRunner.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
        }

        void StartCoroutine(IEnumerator routine, string name)
        {
            var coroutine = new FrameRunner.Coroutine { owner = this, name = name, routine = routine };
            FrameRunner.coroutines.Add(coroutine);
            FrameRunner.Step(coroutine);
        }
    }

    /// <summary>
    /// The engine's main loop for the host: builds nothing itself, but runs frames over the scene
    /// (pending Starts, then Updates, then due invokes, coroutines and tweens), sends messages to
    /// every live script, and clears the scene.
    /// </summary>
    public static class FrameRunner
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Func<bool>> tweens = new List<Func<bool>>();
        static int frame;

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat = -1;
        }

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator routine;
            public int frame;
            public double due;
        }

        public static void RunFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            components.RemoveAll(c => c.destroyed);
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                // Only Awake, Start, Update, invoked methods and broadcast messages are sent here.
                // OnEnable, LateUpdate and FixedUpdate, which Unity calls, are never sent.
                if (behaviour.live && behaviour.awoken && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.live && behaviour.started)
                {
                    behaviour.Send("Update");
                }
            }
            foreach (Invocation invocation in invokes.ToArray())
            {
                if (invocation.target.destroyed)
                {
                    invokes.Remove(invocation);
                }
                else if (invocation.due <= Time.now + 1e-6 && invokes.Contains(invocation))
                {
                    if (invocation.repeat < 0)
                    {
                        invokes.Remove(invocation);
                    }
                    invocation.due += invocation.repeat;
                    invocation.target.Send(invocation.method);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // Disabling the script alone stops its coroutines here, since live includes
                // enabled. Unity stops coroutines only when the object is deactivated or
                // destroyed.
                if (!coroutine.owner.live)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.frame < frame && coroutine.due <= Time.now + 1e-6 && coroutines.Contains(coroutine))
                {
                    Step(coroutine);
                }
            }
            foreach (Func<bool> tween in tweens.ToArray())
            {
                if (!tween())
                {
                    tweens.Remove(tween);
                }
            }
            Input.EndFrame();
        }

        /// <summary>Sends a message (OnApplicationPause, OnApplicationQuit) to every live script.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.live)
                {
                    behaviour.Send(message, args);
                }
            }
        }

        /// <summary>Destroys every object and pending call, so that a new scene can be built.</summary>
        public static void ClearScene()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                gameObject.DestroyTree();
            }
            components.Clear();
            invokes.Clear();
            coroutines.Clear();
            tweens.Clear();
            Time.now = 0;
            Application.quitRequested = false;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (Component component in components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        /// <summary>Moves the transform to the end over that much game time, then calls back once.</summary>
        internal static void Move(Transform target, Vector3 end, float duration, Action done)
        {
            Vector3 start = target.position;
            float elapsed = 0;
            tweens.Add(() =>
            {
                if (target.destroyed)
                {
                    return false;
                }
                elapsed += Time.deltaTime;
                target.position = Vector3.Lerp(start, end, elapsed / duration);
                if (elapsed < duration)
                {
                    return true;
                }
                Call(done);
                return false;
            });
        }

        internal static void Step(Coroutine coroutine)
        {
            bool running = false;
            Call(() => running = coroutine.routine.MoveNext());
            if (!running)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frame;
            // Only WaitForSeconds delays a step. Any other yielded value resumes on the next
            // frame, including a nested IEnumerator or Coroutine that Unity would wait on until it
            // finishes.
            coroutine.due = coroutine.routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }

        /// <summary>As in the engine, an exception in a script is printed and the frame goes on.</summary>
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception shown = e is TargetInvocationException ? e.InnerException : e;
                Console.Error.WriteLine("Exception: " + shown);
            }
        }
    }
}
