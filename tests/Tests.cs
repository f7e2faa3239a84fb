/*
 * Each test gets a crate from a fresh Build, drives the stub engine with direct calls and Play,
 * and checks the scene through Find, Parts and Pose. Engine state is static, so Time.time keeps
 * growing between tests and actions queued by earlier tests stay pending, because Build only
 * empties the scene list.
 */
using UnityEngine;
using Xunit;
using static Program;

// One class: the tests take turns.
public class Tests
{
    BreakableObject crate = Build().target.GetComponent<BreakableObject>();

    /// <summary>
    /// A boxed tuple of record-struct values, so Assert.Equal compares poses by value.
    /// </summary>
    static object Pose(Transform transform) => (transform.position, transform.rotation, transform.localScale);

    [Fact]
    public void BreaksOnceIntoScatteredPieces()
    {
        object pose = Pose(crate.transform);
        crate.triggerBreak();
        crate.triggerBreak();
        Assert.Equal(pose, Pose(Find("Pieces(Clone)")));
        Assert.True(Find("Sparks(Clone)"));
        foreach (Transform piece in Find("Pieces(Clone)").FindChild("fragments"))
        {
            Assert.True(piece.GetComponent<MeshCollider>().convex && piece.GetComponent<Collider>().material == crate.physicMat);
            Assert.All(new[] { piece.GetComponent<Rigidbody>().force, piece.GetComponent<Rigidbody>().torque }, v => Assert.InRange(v.magnitude, 1, 607));
        }
        Play(0.5f);
        Assert.True(!crate.transform.FindChild("object") && !crate.GetComponent<Collider>() && !crate.GetComponent<Rigidbody>() && !Find("Sparks(Clone)"));
        Assert.False(crate.transform.FindChild("particles").GetComponent<ParticleEmitter>().emit);
        Assert.Equal(-999, crate.transform.position.y);
    }

    [Fact]
    public void PiecesLoseCollidersThenBodiesThenAllGo()
    {
        crate.waitForRemoveRigid = 1.5f;
        crate.triggerBreak();
        // Kept because Find no longer returns the copy once it leaves the scene, and a destroyed
        // copy then tests false.
        Transform copy = Find("Pieces(Clone)");
        // The checks bracket each timer by one quarter-second frame. Colliders go between 0.75 s
        // and 1 s, bodies go by 1.5 s, and the pieces copy and the crate go between 1.5 s and 2 s.
        Play(0.75f);
        Assert.Equal((3, 3), Parts());
        Play(0.25f);
        Assert.Equal((0, 3), Parts());
        Play(0.5f);
        Assert.Equal((0, 0), Parts());
        Assert.True(copy && crate);
        Play(0.5f);
        Assert.True(!copy && !crate);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1.5f, 1.5f)]
    public void NoDestroyDelayRemovesOnlyTheObjectAfterItsTimers(float delays, float seconds)
    {
        crate.waitForRemoveCollider = crate.waitForRemoveRigid = delays;
        crate.waitForDestroy = -1;
        crate.triggerBreak();
        // With delays 0 the crate lasts until 1 s, and with 1.5 it lasts until 1.5 s. Its pieces
        // keep both colliders and bodies only in the first case.
        Play(seconds - 0.25f);
        Assert.True(crate);
        Play(0.25f);
        Assert.True(!crate);
        Assert.Equal(delays > 0 ? (0, 0) : (3, 3), Parts());
    }

    [Fact]
    public void BreaksOnAHitAboveDurabilityOnly()
    {
        // A relative speed of 5 is expected not to break the crate, while about 5.66, from (4, 4,
        // 0), is.
        crate.OnCollisionEnter(new Collision(new Vector3(3, 4, 0)));
        Assert.Equal(0, crate.i);
        crate.OnCollisionEnter(new Collision(new Vector3(4, 4, 0)));
        Assert.Equal(1, crate.i);
    }

    [Fact]
    public void BreaksOnAClickOnlyWhenSet()
    {
        crate.mouseClickDestroy = false;
        crate.OnMouseDown();
        Assert.Equal(0, crate.i);
        crate.mouseClickDestroy = true;
        crate.OnMouseDown();
        Assert.Equal(1, crate.i);
    }

    [Fact]
    public void TurnsAboutItsOwnRightThenUpAxis()
    {
        crate.transform.rotation = Quaternion.identity;
        // This is one 9-second frame. The expected (0.5, 0.5, 0.5, 0.5) is a 120° turn about (1,
        // 1, 1), and a dot product of 1 to three places means the same rotation.
        Engine.Frame(9);
        Assert.Equal(1, System.Numerics.Quaternion.Dot(crate.transform.rotation.value, new(0.5f, 0.5f, 0.5f, 0.5f)), 3);
    }

    [Fact]
    public void RespawnsWithTheStoredPoseUntilNoReplacement()
    {
        respawner spawner = Build();
        Transform first = spawner.target;
        object pose = Pose(first);
        Object.Destroy(first.gameObject);
        // Destroy with no delay takes effect at the end of the next frame.
        Play(0.5f);
        Transform second = spawner.target;
        Assert.True(second && second != first);
        Assert.Equal(pose, Pose(second));
        Object.Destroy(second.gameObject);
        Play(0.5f);
        Assert.True(spawner.target && spawner.target != second);
        spawner.replace = null;
        Object.Destroy(spawner.target.gameObject);
        Play(0.5f);
        Assert.True(!spawner.target);
    }
}
