using UnityEngine;



public class MainMenu3DCameraRotation : MonoBehaviour
{

	float angle;

	public float rotationSpeed = 5;

	// Use this for initialization
	void Start ()
	{
		gameObject.transform.rotation = Quaternion.identity;

		angle =  0;
	}

	// Update is called once per frame
	void Update ()
	{
		// Degrees per second. At 5, one full turn takes 72 s.
		angle -= rotationSpeed * Time.deltaTime;

		gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
	}
}
