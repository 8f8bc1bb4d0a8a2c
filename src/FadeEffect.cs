using UnityEngine;

public class FadeEffect : MonoBehaviour
{
    public Transform target;
    public float scaleSpeed = 1;
    void Update()
    {
        // Scale drops from 1 at the target to 0 at scaleSpeed units away and stays 0 beyond that.
        var distance = Mathf.Clamp(1f - Vector3.Distance(transform.position , target.position) / scaleSpeed, 0f, 1f);
        transform.localScale = new Vector3(distance , distance , distance);
    }
}
