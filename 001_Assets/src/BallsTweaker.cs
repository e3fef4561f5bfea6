/*
 * Every frame, sets two light positions, offset from this object's position, and a size factor on
 * the material of every child mesh renderer, including inactive ones.
 */
using UnityEngine;

public class BallsTweaker : MonoBehaviour
{
    public Vector3 MainLightPos = new Vector3(10, 30, -10);
    public Vector3 SecLightPos = new Vector3(-10, 25, 10);

    public float SizeAdjustement = 1f;
    // Update is called once per frame
    void Update()
    {
        var rends = transform.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var rend in rends)
        {
            rend.material.SetVector("p_MainLightPos", transform.position + MainLightPos);
            rend.material.SetVector("p_SecLightPos", transform.position + SecLightPos);

            rend.material.SetFloat("p_SizeAdjustment", SizeAdjustement);
        }
    }
}
