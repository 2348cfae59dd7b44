/*
 * Keeps a list of tweens and advances them by frame time each Update, dropping finished ones
 * first. StartEdition queues a one-second slide of "BtnFB" to the right by a third of its width,
 * and makes the button usable once the slide completes. EnableEmoticons drops "BgLayer" to minus
 * half the main canvas height.
 */
using UnityEngine;
using Assets.Scripts;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts
{
	public class SelfieSceneScript : MonoBehaviour {
		public List<Tween> tweenings =new List<Tween>();

		void Awake () {


		}

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {

			if (this.tweenings != null) {
				// Ended tweens are removed before advancing. A tween that finishes during this
				// frame's pass is removed on the next frame.
				this.tweenings.RemoveAll(delegate(Tween t) { return (t.ended == true); });
				this.tweenings.ForEach(delegate(Tween t){ t.Update (Time.deltaTime); });
			} 
		}

		public void StartEdition(){
			// Target x is the current x plus width/3. A 300-wide button moves 100 units right over
			// 1.0 second. Each call adds a further tween starting from wherever the button is.
			Positiontween FB = new Positiontween ("BtnFB", 
	                                             GameObject.Find("BtnFB").GetComponent<RectTransform>().localPosition, 
			                                      new Vector3(    GameObject.Find("BtnFB").GetComponent<RectTransform>().localPosition.x + GameObject.Find("BtnFB").GetComponent<RectTransform>().rect.width/3,
			                                                      GameObject.Find("BtnFB").GetComponent<RectTransform>().localPosition.y,
			                                              GameObject.Find("BtnFB").GetComponent<RectTransform>().localPosition.z), 
	                                            1.0f, 
	                                            delegate() {
				GameObject.Find ("BtnFB").GetComponent<Button>().interactable = true;
				Debug.Log(GameObject.Find ("BtnFB").transform.position);
			});
			tweenings.Add (FB);
		}

		public void EnableEmoticons(){
			Rect referenceRect = GameObject.FindGameObjectWithTag ("MainCanvas").GetComponent<RectTransform> ().rect;
			// Keeps x and sets y to -height/2, so a canvas 1920 high gives y = -960. The
			// two-argument Vector3 sets z to 0.
			GameObject.Find ("BgLayer").GetComponent<RectTransform> ().localPosition=new Vector3(GameObject.Find ("BgLayer").GetComponent<RectTransform> ().localPosition.x,
			                                                                                     -(referenceRect.height/2));
		}
	}
}
