/// <summary>
/// A hopping attack: a charge that also pushes the character up by VertForce.
/// </summary>
public class CharacterHop : CharacterCharge
{
    public float VertForce = 10f;

    public override void StartDash()
    {
        base.StartDash();
        _controller.SetVerticalForce(VertForce);
    }
}
