/*
 * Records target's position, rotation and scale at Start; whenever target is later destroyed, it
 * spawns a replace copy with those values.
 */
using UnityEngine;

[System.Serializable]
public class respawner : MonoBehaviour
{
    public Transform target;
    public Transform replace;
    Vector3 posBuffer;
    Quaternion rotBuffer;
    Vector3 scaleBuffer;

    public respawner()
    {

    }

    public virtual void Start()
    {
        scaleBuffer = target.localScale;
        posBuffer = target.position;
        rotBuffer = target.rotation;
    }

    public virtual void Update()
    {
        // Unity's destroyed-object null check makes this fire on the frame after target is
        // destroyed.
        if (target == null)
        {
            if (replace != null)
            {
                target = Instantiate(replace, posBuffer, rotBuffer);
                target.localScale = scaleBuffer;
            }
        }
    }
}
