// Part of the engine stand-in: the host's frame loop, the only thing that moves time. The example and the tests register scene builders,
// load scenes and call Step; the loop sends Awake, OnEnable, Start, Update, LateUpdate and OnDisable and runs the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>While a scene is being built, Awake and OnEnable wait here until all of its objects exist, as on a scene load.</summary>
        static List<MonoBehaviour> activationQueue;
        static string pendingScene;
        static bool inStep;
        internal static string activeScene = "";

        /// <summary>Other stand-ins that move with the frame (tweens): run each frame after the coroutines.</summary>
        internal static event Action Updating;

        /// <summary>Other stand-ins' state that Reset clears.</summary>
        internal static event Action Resetting;

        /// <summary>Registers the code that creates a scene's objects, as the scene file would hold them.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        /// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale).</summary>
        public static void Step(float deltaTime)
        {
            inStep = true;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            try
            {
                RunStarts();
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                {
                    body.Simulate(Time.deltaTime);
                }
                Broadcast("Update");
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (!c.Done && c.Ready)
                    {
                        c.Resume();
                    }
                }
                coroutines.RemoveAll(c => c.Done);
                Updating?.Invoke();
                Broadcast("LateUpdate");
            }
            finally
            {
                inStep = false;
            }
            foreach (KeyValuePair<Object, float> due in pendingDestroys.Where(p => p.Value <= Time.time).ToList())
            {
                pendingDestroys.Remove(due);
                DestroyNow(due.Key);
            }
            gameObjects.RemoveAll(go => go.isDestroyed);
            behaviours.RemoveAll(mb => mb.isDestroyed);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Destroys every object, kept ones too, and sets the clock back to zero.</summary>
        public static void Reset()
        {
            // Objects that the teardown itself makes (a singleton asked for in an OnDisable) go too.
            List<GameObject> roots;
            while ((roots = SceneObjects().Where(go => go.transform.parent == null).ToList()).Count > 0)
            {
                foreach (GameObject go in roots)
                {
                    DestroyNow(go);
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
            activeScene = "";
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Input.Clear();
            Resetting?.Invoke();
        }

        /// <summary>A new game object that is an asset, as a prefab is: not in the scene, and not awake until Instantiate copies it.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>Holds a key down (true) or lets it go; GetKeyDown sees the press during the next frame.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            Input.SetHeld(key.ToString(), held);
        }

        /// <summary>Holds a virtual button (such as "Cancel" or "Jump") down or lets it go.</summary>
        public static void SetButton(string buttonName, bool held)
        {
            Input.SetHeld(buttonName, held);
        }

        public static void SetAxis(string axisName, float value)
        {
            Input.SetAxis(axisName, value);
        }

        /// <summary>Connects a controller of that name, which Input.GetJoystickNames lists until Reset.</summary>
        public static void ConnectJoystick(string name)
        {
            Input.ConnectJoystick(name);
        }

        /// <summary>Sends a message with its argument to every behaviour of the game object, as the engine does for a trigger or collision.</summary>
        public static void SendMessage(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour mb in target.components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = FindMessage(mb.GetType(), message, argument.GetType());
                try
                {
                    method?.Invoke(mb, new[] { argument });
                }
                catch (TargetInvocationException e)
                {
                    Report(e.InnerException);
                }
            }
        }

        internal static void LoadScene(string name)
        {
            if (inStep)
            {
                pendingScene = name;
                return;
            }
            foreach (GameObject go in SceneObjects().Where(go => go.transform.parent == null && !go.keptOnLoad).ToList())
            {
                DestroyNow(go);
            }
            activeScene = name;
            if (!sceneBuilders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            activationQueue = new List<MonoBehaviour>();
            try
            {
                build();
            }
            finally
            {
                List<MonoBehaviour> queued = activationQueue;
                activationQueue = null;
                foreach (MonoBehaviour mb in queued)
                {
                    Wake(mb);
                }
            }
            SceneManager.RaiseSceneLoaded(name);
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return gameObjects.Where(go => !go.isDestroyed && !go.isAsset);
        }

        /// <summary>A game object has become active in the hierarchy: each behaviour gets Awake (once) and OnEnable.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
            {
                Activate(mb);
            }
        }

        internal static void Activate(Component component)
        {
            if (component is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
            {
                if (activationQueue != null)
                {
                    activationQueue.Add(mb);
                }
                else
                {
                    Wake(mb);
                }
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.isDestroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
            {
                Send(mb, "OnEnable");
            }
        }

        /// <summary>A game object is about to leave the active hierarchy: OnDisable, and its coroutines and audio sources stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (AudioSource source in go.GetComponentsInChildren<AudioSource>())
            {
                source.Stop();
            }
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (mb.awoken && mb.enabled)
                {
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb);
            }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == mb))
            {
                c.Stop();
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f && !inStep)
            {
                DestroyNow(obj);
            }
            else
            {
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyHierarchy(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        Send(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                }
                component.gameObject.components.Remove(component);
                component.isDestroyed = true;
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
                c.isDestroyed = true;
            }
            foreach (Transform child in go.transform)
            {
                DestroyHierarchy(child.gameObject);
            }
            go.isDestroyed = true;
        }

        static void RunStarts()
        {
            List<MonoBehaviour> waiting;
            while ((waiting = behaviours.Where(mb => mb.awoken && !mb.started && !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy).ToList()).Count > 0)
            {
                foreach (MonoBehaviour mb in waiting)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>Calls a message method of the behaviour by name, if its class (or a base class) has one; a routine is started.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMessage(mb.GetType(), message, null);
            if (method == null)
            {
                return;
            }
            try
            {
                if (method.Invoke(mb, null) is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message, Type argument)
        {
            if (!messages.TryGetValue((type, message + argument), out MethodInfo method))
            {
                Type[] parameters = argument == null ? Type.EmptyTypes : new[] { argument };
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                messages[(type, message + argument)] = method;
            }
            return method;
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in the engine.</summary>
        internal static void Report(Exception e)
        {
            Debug.LogError(e);
        }
    }
}
