using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class Loader : MonoBehaviour {

	float loadTimer = 1f;

	/// <summary>
	/// Non-Android platforms load at once. Setting loadTimer to 0 keeps Update from starting a
	/// second load.
	/// </summary>
	void Start () {
		if (Application.platform != RuntimePlatform.Android) {
			loadTimer = 0f;
			StartCoroutine(LoadYourAsyncScene());
		}
	}

	void Update(){
		float delta = Time.deltaTime;
		if (loadTimer > 0) {
			loadTimer -= delta;
			
			// Only fires once, because loadTimer stays at or below 0 afterwards. On Android this
			// gives about 1 s before loading.
			if (loadTimer<=0) {
					StartCoroutine(LoadYourAsyncScene());
			}
		}
		
	}

	IEnumerator LoadYourAsyncScene()
	{
		if (Application.platform == RuntimePlatform.Android) {
			GL.Clear(false, true, Color.black);
		}
	    // The Application loads the Scene in the background as the current Scene runs.
	    AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Main");

	    // Wait until the asynchronous scene fully loads
	    while (!asyncLoad.isDone)
	    {
			yield return null;
	    }
		// Runs only after "Main" has finished loading, so this loader camera renders until then.
		this.GetComponent<Camera>().enabled = false;
	}
}
