using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Dust at a walking boss's feet: it emits while the boss is on the ground. A move that leaves the ground turns it off
/// with SetEmissionGrounded(false); while the controller runs, landing turns it back on and leaving the ground off.
/// </summary>
public class WalkDustVFX : MonoBehaviour
{
    public ParticleSystem dustParticle;

    protected CorgiController controller;
    protected bool grounded;

    protected void Start()
    {
        controller = GetComponent<CorgiController>();
        SetEmissionGrounded(controller.State.IsGrounded);
    }

    protected void Update()
    {
        if (controller.enabled && controller.State.IsGrounded != grounded)
        {
            SetEmissionGrounded(!grounded);
        }
    }

    public void SetEmissionGrounded(bool grounded)
    {
        this.grounded = grounded;
        ParticleSystem.EmissionModule em = dustParticle.emission;
        em.enabled = grounded;
    }
}
