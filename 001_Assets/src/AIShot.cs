/*
 * Holds one candidate shot: aim direction, force, rating and expected shot type.
 */
using UnityEngine;

public class AIShot
{
    public Vector3 direction = new Vector3();
    public float force;
    public float rating;
    public ShotType expectedType = ShotType.None;
}
