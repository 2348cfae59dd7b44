/*
 * Sets portrait orientation on wake, waits five seconds, shrinks the instructions panel to zero
 * over one second, then loads level 3 through the shared SceneManager once the tween finishes.
 */
using UnityEngine;

namespace Assets.Scripts {
	public class InstructionsSceneScript : MonoBehaviour {

		//paneles
		public GameObject InstructionesPanel;
		void Awake(){
			Screen.orientation = ScreenOrientation.Portrait;
		}
		void Start () {
			iTween.ScaleTo(InstructionesPanel, iTween.Hash("time",1,"delay",5, "x", 0, "y", 0, "z", 1,
			                                               "easetype", iTween.EaseType.easeInExpo,"oncompletetarget",this.gameObject,"oncomplete","NextLevel"));

		}
		/// <summary>
		/// iTween calls this by its name string "NextLevel", so renaming it stops the scene change.
		/// </summary>
		void NextLevel() {
			SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(3));
		}
		// Update is called once per frame
		void Update () {
		
		}
	}
}
