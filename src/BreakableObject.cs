/*
 * Breaks this object into physics-driven pieces when a collision's relative speed exceeds
 * durability, or on a mouse click if mouseClickDestroy is set. triggerBreak strips the intact
 * child, collider and rigidbody once, then starts breakObject. That coroutine spawns optional
 * particles and a copy of the fragments prefab, and pushes each piece at random. It then starts
 * two timers that later strip colliders and rigidbodies from the pieces, and finally destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BreakableObject : MonoBehaviour
{
    /// <summary>
    /// Prefab copied on break; it needs a child named "fragments" whose children are the pieces.
    /// </summary>
    public Transform fragments;
    /// <summary>
    /// Seconds before the pieces lose their colliders; zero or less keeps them.
    /// </summary>
    public float waitForRemoveCollider;
    /// <summary>
    /// Seconds before the pieces lose their rigidbodies; zero or less, or a value equal to
    /// waitForDestroy, keeps them.
    /// </summary>
    public float waitForRemoveRigid;
    public float waitForDestroy;
    public float explosiveForce;
    public PhysicMaterial physicMat;
    /// <summary>
    /// A hit must be strictly faster than this to break; with the default 5, a speed of exactly 5
    /// does not.
    /// </summary>
    public float durability;
    public ParticleSystem breakParticles;
    public bool mouseClickDestroy;
    Transform fragmentd;
    bool broken;
    /// <summary>
    /// Counts breaks that got past triggerBreak's guard; only a value of 0 lets a break start.
    /// </summary>
    public int i;
    public BreakableObject()
    {
        waitForRemoveCollider = 1;
        waitForRemoveRigid = 10;
        waitForDestroy = 2;
        explosiveForce = 350;
        durability = 5;
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.relativeVelocity.magnitude > durability)
        {
            triggerBreak();
        }
    }
public virtual void OnMouseDown()
    {
        if (mouseClickDestroy)
        {
            triggerBreak();
        }
    }

    public virtual void triggerBreak()
    {
        if (i == 0)
        {
            // Requires a child named "object", the intact visual that the pieces replace.
            Destroy(((Transform) transform.FindChild("object")).gameObject);
            Destroy(transform.GetComponent<Collider>());
            Destroy(transform.GetComponent<Rigidbody>());
            StartCoroutine_Auto(breakObject());
            i++;
        }
    }

    public virtual IEnumerator breakObject()
	{
		if (!(broken))
		{
			broken = true;
			if (breakParticles != null)
			{
                // The particle copy is destroyed once its duration has passed.
                ParticleSystem ps = Instantiate(breakParticles, ((Transform) transform).position, ((Transform) transform).rotation);
				Destroy(((Component) ps).gameObject, ps.duration);
			}
			fragmentd = Instantiate(fragments, ((Transform) transform).position, ((Transform) transform).rotation);
			// Copying the scale makes the pieces match the size of the object they replace.
			fragmentd.localScale = ((Transform) transform).localScale;
            foreach (Transform child in (Transform) fragmentd.FindChild("fragments"))
			{
				if (!child.GetComponent<Collider>())
				{
					child.gameObject.AddComponent<MeshCollider>();
				}
				if (!child.GetComponent<Rigidbody>())
				{
					child.gameObject.AddComponent<Rigidbody>();
				}
				if (physicMat != null)
				{
					child.gameObject.GetComponent<Collider>().material = physicMat;
				}
				// Each axis gets its own random value, so with explosiveForce 350 every force and
				// torque component falls between -350 and 350.
				child.GetComponent<Rigidbody>().AddForce(Random.Range(-explosiveForce, explosiveForce), Random.Range(-explosiveForce, explosiveForce), Random.Range(-explosiveForce, explosiveForce));
				child.GetComponent<Rigidbody>().AddTorque(Random.Range(-explosiveForce, explosiveForce), Random.Range(-explosiveForce, explosiveForce), Random.Range(-explosiveForce, explosiveForce));
			}
			// Unity simulates mesh colliders on moving rigidbodies only when they are convex, so
			// each piece is set convex here.
			foreach (Transform child in (Transform) fragmentd.FindChild("fragments"))
			{
				child.GetComponent<MeshCollider>().convex = true;
			}
            // Dropping the object 1000 units hides it but keeps it active, so the coroutines
            // started below keep running.
            float loweredY = ((Transform) transform).position.y - 1000;
			Vector3 position = ((Transform) transform).position;
			position.y = loweredY;
			((Transform) transform).position = position;
			if (((Transform) transform).FindChild("particles") != null)
			{
				((Component) ((Transform) transform).FindChild("particles")).GetComponent<ParticleEmitter>().emit = false;
			}
			StartCoroutine_Auto(removeColliders());
			StartCoroutine_Auto(removeRigids());
			// With a positive delay the pieces and this object go together; otherwise only this
			// object is removed, after its timers and at least one second.
			if (waitForDestroy > 0)
			{
                yield return new WaitForSeconds(waitForDestroy);
				Destroy(((Component) fragmentd).gameObject);
				Destroy(((Component) ((Transform) transform)).gameObject);
			}
			else
			{
				// Example: timers of 1 and 10 seconds give a 10 second wait; timers of 0 and 0
				// still give 1 second.
				yield return new WaitForSeconds(System.Math.Max(1f, System.Math.Max(waitForRemoveCollider, waitForRemoveRigid)));
				Destroy(((Component) ((Transform) transform)).gameObject);
			}
		}
	}

    public virtual IEnumerator removeRigids()
	{
		// Skipped when the delay is zero or less, or equals waitForDestroy.
		if (!(waitForRemoveRigid <= 0 || waitForRemoveRigid == waitForDestroy))
		{
            yield return new WaitForSeconds(waitForRemoveRigid);
            foreach (Transform child in (Transform) fragmentd.FindChild("fragments"))
			{
				Destroy((Rigidbody) ((Component) child).GetComponent(typeof(Rigidbody)));
			}
		}
	}

    public virtual IEnumerator removeColliders()
	{
		if (!(waitForRemoveCollider <= 0))
		{
            yield return new WaitForSeconds(waitForRemoveCollider);
            foreach (Transform child in (Transform) fragmentd.FindChild("fragments"))
			{
				Destroy((Collider) ((Component) child).GetComponent(typeof(Collider)));
			}
		}
	}
}
