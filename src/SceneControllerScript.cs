/*
 * MonoBehaviour whose Awake, Start and Update are all empty.
 */
using UnityEngine;

public class SceneControllerScript : MonoBehaviour
{
    void Awake () {
	
	}

    void Start()
    {
    }

    void Update () {
	
	}
}
