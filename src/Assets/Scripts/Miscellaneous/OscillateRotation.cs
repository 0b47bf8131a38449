using UnityEngine;

public class OscillateRotation : MonoBehaviour {

    public Vector3 from = new Vector3(0, -8, 0);
    public Vector3 to = new Vector3(0, 8, 0);
    public float speed = 0.05f;

    float time;

    // Use this for initialization
    void Start () {
        time = 0;
    }
	
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;
        float ratio = ((Mathf.Sin(time * speed * 3.1415927f * 2.0f)) + 1.0f) / 2.0f;
        // Same 0..1 sweep, but absolute Euler angles are written, which replaces any starting
        // rotation. The defaults swing yaw between -8 and 8 degrees.
        transform.eulerAngles = Vector3.Lerp(from, to, ratio);
    }
}
