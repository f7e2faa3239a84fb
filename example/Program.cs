/*
 * Builds templates for a breakable crate, its fragment pieces and sparks, drops them from the
 * scene list, places one crate copy watched by a spawner, then steps frames and prints what is
 * left after each event. Play reports on the static spawner set by Main, while Find and Parts see
 * only objects added after the clear.
 */
using System.Linq;
using UnityEngine;

// Does the engine's part, and prints what a player would see.
public class Program
{
    static respawner spawner;

    public static void Main()
    {
        spawner = Build();
        Play(1, "turning");
        // The stub engine raises no input or collision events, so the handlers are called
        // directly.
        spawner.target.GetComponent<BreakableObject>().OnMouseDown();
        Play(0, "clicked");
        Play(1, "1s on");
        Play(1, "2s on");
        // Brings the time since the click to 2.25 s.
        Play(0.25f, "respawned");
        spawner.target.GetComponent<BreakableObject>().OnCollisionEnter(new Collision(new Vector3(0, 9, 0)));
        Play(0, "hard hit");
        Play(2.25f, "2.25s on");
    }

    // A new scene; prefabs stay out of it.
    public static respawner Build()
    {
        GameObject pieces = Make("Pieces"), fragments = Make("fragments", pieces), prefab = Make("Crate");
        for (int i = 0; i < 3; i++)
            Make("piece", fragments);
        ParticleSystem sparks = Make("Sparks").AddComponent<ParticleSystem>();
        sparks.duration = 0.5f;
        Make("object", prefab);
        Make("particles", prefab).AddComponent<ParticleEmitter>();
        prefab.AddComponent<MeshCollider>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<Rotator>();
        BreakableObject breakable = prefab.AddComponent<BreakableObject>();
        breakable.fragments = pieces.transform;
        breakable.breakParticles = sparks;
        breakable.physicMat = new PhysicMaterial();
        breakable.mouseClickDestroy = true;
        // The templates leave the scene list without being destroyed, so they get no Start or
        // Update and Find misses them, yet they can still be copied.
        Engine.scene.Clear();
        // The copy's components are field-by-field clones, so its BreakableObject shares the
        // prefab's pieces, sparks and material.
        Transform crate = Object.Instantiate(prefab.transform, new Vector3(0, 1, 0), Quaternion.identity);
        crate.localScale = new Vector3(2, 2, 2);
        crate.Rotate(new Vector3(0, 30, 0));
        respawner spawner = Make("Spawner").AddComponent<respawner>();
        spawner.target = crate;
        spawner.replace = prefab.transform;
        return spawner;
    }

    static GameObject Make(string name, GameObject parent = null)
    {
        GameObject made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        return made;
    }

    /// <summary>
    /// LastOrDefault picks the newest object with the name, such as the latest copy.
    /// </summary>
    public static Transform Find(string name) => Engine.scene.LastOrDefault(g => g.name == name)?.transform;

    public static (int, int) Parts()
    {
        Transform[] pieces = Find("Pieces(Clone)").FindChild("fragments").Cast<Transform>().ToArray();
        return (pieces.Count(p => p.GetComponent<Collider>()), pieces.Count(p => p.GetComponent<Rigidbody>()));
    }

    /// <summary>
    /// Runs quarter-second frames until seconds is reached: 2.25 gives nine frames and 0 gives
    /// none. A null step prints nothing.
    /// </summary>
    public static void Play(float seconds, string step = null)
    {
        for (float t = 0; t < seconds; t += 0.25f)
            Engine.Frame(0.25f);
        Transform crate = spawner?.target;
        if (step != null)
            System.Console.WriteLine($"{step}: " + (crate ? $"crate at height {crate.position.y}, turned {crate.rotation.value}" : "crate gone")
                + (Find("Pieces(Clone)") ? "; pieces' colliders and bodies " + Parts() : "") + (Find("Sparks(Clone)") ? "; sparks" : ""));
    }
}
