using UnityEngine;

public class Spear : MonoBehaviour
{
    Rigidbody rb;
    public float speed;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.AddForce(transform.up * speed, ForceMode.Impulse);
        Destroy(gameObject, 1f);
    }

    void FixedUpdate()
    {
        transform.rotation = Quaternion.LookRotation(rb.velocity);
        transform.Rotate(90, 0, 0);
    }

    void Update()
    {
        if(Time.frameCount % 10 == 0)
        {
            Debug.DrawRay(transform.position, rb.velocity, Color.red);
            // Casts along the flight path, as drawn above.
            if (Physics.Raycast(transform.position, rb.velocity, 10))
            {
                // The spear carries no damage; Bot.Attack has already applied it.
                Destroy(gameObject);
            }
        }
    }
}
