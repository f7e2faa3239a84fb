/*
 * Spins the object every frame about its right and up axes, at rates in degrees per second scaled
 * by frame time.
 */
using UnityEngine;

[System.Serializable]
public class Rotator : MonoBehaviour
{
    public float rightSpeed;
    public float upSpeed;

    public Rotator()
    {
        rightSpeed = 10;
        upSpeed = 10;
    }

    public virtual void Update()
    {
        ((Transform) transform).Rotate(((Vector3.right)) * rightSpeed * Time.deltaTime);
        ((Transform) transform).Rotate(((Vector3.up)) * upSpeed * Time.deltaTime);
    }
}
