/*
 * Pulses the scale between 1 − maxScale and 1 + maxScale along a sine wave advanced at speed.
 */
using UnityEngine;

public class Scaling : MonoBehaviour
{
    private float timer;
    public float maxScale;
    public float speed;

    void Update()
    {
        timer += Time.deltaTime * speed;
        transform.localScale = Vector3.one + Vector3.one * maxScale * Mathf.Sin(timer);
    }
}
