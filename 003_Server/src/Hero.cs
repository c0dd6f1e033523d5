using UnityEngine;

/// <summary>
/// Adds nothing to Actor; all behaviour comes from the base class.
/// </summary>
public class Hero :Actor
{
    public Hero()
    { }

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();
    }
}
