/*
 * Shifts a ball's shadow sideways by the ball's offset from a fixed point divided by
 * OffsetModulation, keeping the shadow's original height. Update does nothing until Init finds the
 * shadow. With the defaults, a ball at (20, 0, 10) puts the shadow at x 0.2, z 0.
 */
using UnityEngine;

public class BallGaffer : MonoBehaviour
{
    private float originalElevation;
    private Transform shadow;

    [SerializeField]
    private float OffsetModulation = 50;
    
    private Vector3 tableCenter = new Vector3(10,10,10);

    public void Init()
    {
      shadow = transform.Find("ZeroRotation").Find("Balls_MovingShadow");
      originalElevation = shadow.localPosition.y;
    }

    private void Update()
    {
      if (shadow != null)
      {
        Vector3 offset = (transform.position - tableCenter)/OffsetModulation;
        offset.y = originalElevation;
        shadow.localPosition = offset;
      }
    }
}
