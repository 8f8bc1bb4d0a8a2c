using UnityEngine;

public class FadeEffect : MonoBehaviour
{
    public Transform target;
    public float scaleSpeed = 1;
    void Update()
    {
        // Scale drops from 1 at the target to 0 at scaleSpeed units away and goes negative beyond
        // that.
        var distance = 1f - Vector3.Distance(transform.position , target.position) / scaleSpeed;
        transform.localScale = new Vector3(distance , distance , distance);
    }
}
