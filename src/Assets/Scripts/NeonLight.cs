/*
 * Switches between background states. On wake it locks portrait orientation, puts the first
 * background material on the child "Bg" and activates the matching prefab. Each frame it projects
 * the pointer to Bg's depth. When the left button is released inside Bg's collider, it hides the
 * current prefab and shows the next one.
 */
using UnityEngine;

namespace Assets.Scripts
{
	public class NeonLight : MonoBehaviour {
		private GameObject btnClose;
		public GameObject[] prefs;
		public Material[] bgMaterials;
		private int currentMaterial=0;
		void Awake () {

			Screen.orientation = ScreenOrientation.Portrait;
			// Taps then feed Input.mousePosition and GetMouseButtonUp(0), so the hit test in
			// Update also works on touch screens.
			Input.simulateMouseWithTouches = true;
			transform.FindChild ("Bg").GetComponent<MeshRenderer> ().material = bgMaterials [currentMaterial];
			prefs [currentMaterial].SetActive (true);
			}

		public void ReturnToMenu(){
			SceneManager.instance.StartCoroutine (SceneManager.instance.GotoLevel (3));
		}

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {

			Debug.Log (Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, transform.FindChild ("Bg").position.z)));
			// The pointer is rebuilt at Bg's own z, so the collider bounds test compares points in
			// the same plane.
			Vector3 mousePos = new Vector3( Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, transform.FindChild ("Bg").position.z)).x, 
			                               Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, transform.FindChild ("Bg").position.z)).y,  
			                               transform.FindChild ("Bg").position.z);
			if (transform.FindChild ("Bg").GetComponent<MeshCollider> ().bounds.Contains (mousePos) && Input.GetMouseButtonUp (0)) {
				prefs [currentMaterial].SetActive (false);
				currentMaterial++;

				// The index wraps after 1, so only prefs[0] and prefs[1] alternate: 0 → 1 → 0.
				if (currentMaterial>1) {
					currentMaterial=0;		
				}

				prefs [currentMaterial].SetActive (true);
			}
		}
	}
}
