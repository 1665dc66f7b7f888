/*
 * Waits for the cloud ads loader callback and for BootLoader to report loaded, in either order,
 * then loads build scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour {
	public bool flagCloudLoaded;
	public bool flagBootLoaderLoaded;

	void Awake() {
		CloudAdsLoader.AddOnLoadListener(OnAdsLoaded);
	}

	void OnAdsLoaded(bool check) {
		CloudOutput.WriteAllToFile();
		flagCloudLoaded = true;
	}

	public void LoadScene() {
		SceneManager.LoadScene(1);
	}

	IEnumerator LoadYourAsyncScene() {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1);

        while (!asyncLoad.isDone) {
            yield return null;
        }
    }

	void Update() {
		if(flagCloudLoaded && BootLoader.Instance.IsLoaded) {
			// Clearing the flag first means the scene load is requested only once.
			flagCloudLoaded = false;
			LoadScene();
		}
	}

	void OnDestroy(){
		// Unsubscribes so the static loader holds no callback to a destroyed object.
		CloudAdsLoader.RemoveOnLoadListener(OnAdsLoaded);
	}
}
