/*
 * Forces landscape, plays the scene manager's chosen movie full screen, then clears that choice
 * and has the manager load level 3.
 */
using UnityEngine;
using System.Collections;

public class VideoSceneScript : MonoBehaviour {

	// Use this for initialization

	void Awake ()
	{
		Screen.orientation = ScreenOrientation.Landscape;
	}

	void Start ()
	{
		StartCoroutine(PlayVideo());	
	}
	
	IEnumerator PlayVideo()
	{
		Handheld.PlayFullScreenMovie(Assets.Scripts.SceneManager.instance.VideoToPlay);
		yield return new WaitForEndOfFrame();
        Assets.Scripts.SceneManager.instance.VideoToPlay = string.Empty;
        // Started on the manager, so the load does not depend on this object staying alive.
        Assets.Scripts.SceneManager.instance.StartCoroutine(Assets.Scripts.SceneManager.instance.GotoLevel(3));
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
