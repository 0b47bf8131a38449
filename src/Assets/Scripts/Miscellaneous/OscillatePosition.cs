/*
 * Moves the object back and forth between the from and to offsets around its starting position
 * along a sine curve.
 */
using UnityEngine;

public class OscillatePosition : MonoBehaviour {

    public Vector3 from = new Vector3(0, -1, 0);
    public Vector3 to = new Vector3(0, 1, 0);
    public float speed = 0.05f;

    float time;
    Vector3 initialPos;

    // Use this for initialization
    void Start () {
        time = 0;
        initialPos = gameObject.transform.position;
    }
	
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;
        // speed is in cycles per second: at 0.05 one full swing takes 20 seconds; the ratio starts
        // at 0.5, the midpoint.
        float ratio = ((Mathf.Sin(time * speed * 3.1415927f * 2.0f)) + 1.0f) / 2.0f;
        transform.position = (Vector3.Lerp(from, to, ratio)) + initialPos;
	}
}
