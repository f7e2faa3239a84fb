// A plain stand-in for the Unity engine, which is not rebuilt here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public static void Destroy(Object obj, float t = 0) => Engine.Later(() => Remove(obj), t);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
    {
        // Components are copied field by field, so references to objects inside the copied tree
        // still lead to the originals, unlike Unity, which points them at the copies.
        Transform copy = original.gameObject.Copy();
        copy.gameObject.name += "(Clone)";
        copy.position = position;
        copy.rotation = rotation;
        return copy.GetComponent<T>();
    }

    // A destroyed object counts as null.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object obj) => obj != null;

    static void Remove(Object obj)
    {
        obj.destroyed = true;
        if (obj is Component component)
            component.gameObject.components.Remove(component);
        else if (obj is GameObject gameObject)
        {
            Engine.scene.Remove(gameObject);
            gameObject.components.ForEach(component => component.destroyed = true);
            gameObject.transform.children.ForEach(child => Remove(child.gameObject));
        }
    }
}

public class GameObject : Object
{
    public string name;
    public Transform transform;
    internal List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new() => (T) Attach(new T());

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    internal Transform Copy()
    {
        GameObject copy = new GameObject(name);
        copy.transform.localScale = transform.localScale;
        foreach (Component component in components.Skip(1))
            copy.Attach(component.Clone());
        // Children keep only their scale and not their position or rotation, unlike Unity, which
        // copies the whole local pose.
        foreach (Transform child in transform)
            child.gameObject.Copy().SetParent(copy.transform);
        return copy.transform;
    }
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    public Component GetComponent(Type type) => gameObject.components.FirstOrDefault(type.IsInstanceOfType);

    internal Component Clone() => (Component) MemberwiseClone();
}

public class Transform : Component, IEnumerable
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = new(1, 1, 1);
    internal List<Transform> children = new();

    public Transform FindChild(string name) => children.FirstOrDefault(child => child.gameObject.name == name);

    public IEnumerator GetEnumerator() => children.GetEnumerator();

    // About its own axes: z, then x, then y.
    public void Rotate(Vector3 eulers)
    {
        Vector3 e = eulers * (float.Pi / 180);
        rotation.value *= System.Numerics.Quaternion.CreateFromYawPitchRoll(e.y, e.x, e.z);
    }

    /// <summary>
    /// Passing null does nothing and the old parent keeps the child, unlike Unity, which moves it.
    /// </summary>
    public void SetParent(Transform parent) => parent?.children.Add(this);
}

public class MonoBehaviour : Component
{
    // Goes on after its wait, while its owner lives.
    public void StartCoroutine_Auto(IEnumerator routine)
    {
        if (routine.MoveNext())
            Engine.Later(() => { if (this) StartCoroutine_Auto(routine); }, ((WaitForSeconds) routine.Current).seconds);
    }

    /// <summary>
    /// Type.GetMethod finds only public methods, so a private Start or Update is never called,
    /// unlike Unity.
    /// </summary>
    internal void Call(string method) => GetType().GetMethod(method)?.Invoke(this, null);
}

public static class Engine
{
    public static List<GameObject> scene = new();
    static HashSet<MonoBehaviour> started = new();
    static List<(Action, float)> later = new();

    internal static void Later(Action action, float seconds) => later.Add((action, Time.time + seconds));

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        MonoBehaviour[] behaviours = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
        foreach (MonoBehaviour behaviour in behaviours.Where(started.Add))
            behaviour.Call("Start");
        Array.ForEach(behaviours, behaviour => behaviour.Call("Update"));
        // Due coroutines and removals.
        for (List<(Action, float)> due; (due = later.FindAll(e => e.Item2 <= Time.time)).Count > 0; )
        {
            later.RemoveAll(due.Contains);
            due.ForEach(e => e.Item1());
        }
    }
}

public static class Time { public static float deltaTime, time; }

public static class Random { public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min); }

public class Collider : Component { public PhysicMaterial material; }

public class MeshCollider : Collider { public bool convex; }

public class PhysicMaterial : Object { }

// No physics: the body keeps the sum of what it was given.
public class Rigidbody : Component
{
    public Vector3 force, torque;

    public void AddForce(float x, float y, float z) { force.x += x; force.y += y; force.z += z; }

    public void AddTorque(float x, float y, float z) { torque.x += x; torque.y += y; torque.z += z; }
}

public class ParticleSystem : Component { public float duration; }

public class ParticleEmitter : Component { public bool emit = true; }

public record Collision(Vector3 relativeVelocity);

public record WaitForSeconds(float seconds);

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 right = new(1, 0, 0), up = new(0, 1, 0);

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
}

public record struct Quaternion(System.Numerics.Quaternion value)
{
    public static Quaternion identity = new(System.Numerics.Quaternion.Identity);
}
