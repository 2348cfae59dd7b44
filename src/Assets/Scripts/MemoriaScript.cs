using UnityEngine;
using Vuforia;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using SimpleJSON;

namespace Assets.Scripts {

	public class MemoriaScript : MonoBehaviour {

		public const string MEMORY_CODE = "MRC";
		public const string GLOBAL_CODE = "GLB";

		public AppController appController;


		public GameObject Stars; //The panel where the stars are located
		private int starsActivated = 0; //Numbers of stars that have been activated

		private int prevPoints = 0;
		private int prevLevel = 1;
		private bool playing = true;
		public Text TxtTime; 

		//Win and lose canvas members
		public Text WinTxt;
		public Text LoseTxt; 
		public Text RankWinTxt;
		public Text RankLoseTxt; 
		private string Memoria_Ranking;



		public void ReturntoMain()
		{
			SceneManager.instance.StartCoroutine (SceneManager.instance.GotoLevel (3));
		}

		public void SendUserPoints()
		{
			AppController appController = FindObjectOfType<AppController>();
			// Only a positive score is reported. int.Parse throws if the text is not numeric.
			if (int.Parse (appController.Puntaje.text) > 0) {
				SceneManager.instance.SendUserPointsAcquired(int.Parse (appController.Puntaje.text),GLOBAL_CODE); 			
			}

		}

		void Start () {
			StartCoroutine (GetGameRaking());
		}
			

		// Update is called once per frame
		void Update () {

			foreach(GameObject ficha in appController.Fichas){
				Rect rectFicha = ficha.GetComponent<RectTransform> ().rect;
				if (rectFicha.Contains (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, ficha.GetComponent<RectTransform> ().localPosition.z))) {
				}
			}
		
			//This will enable a star, depending on the game progress
			if (int.Parse (appController.Puntaje.text) != prevPoints) {
				prevPoints = int.Parse (FindObjectOfType<AppController> ().Puntaje.text);
				starsActivated++;
				Debug.Log (Stars.transform.FindChild (("starActive" + (starsActivated - 1))));
				Stars.transform.FindChild (("starActive" + (starsActivated - 1))).GetComponent<Image> ().enabled = true;
			} 
			
			// A new level clears the counter and hides all three stars, so lighting starts again
			// from starActive0.
			if (int.Parse (appController.Nivel.text) != prevLevel) {
				prevLevel = int.Parse (appController.Nivel.text);
				starsActivated = 0;
				//Reset sstars
				Stars.transform.FindChild ("starActive0").GetComponent<Image> ().enabled = false;
				Stars.transform.FindChild ("starActive1").GetComponent<Image> ().enabled = false;
				Stars.transform.FindChild ("starActive2").GetComponent<Image> ().enabled = false;
			}

			// Tiempo is read as minutes. For example, 75 shows "01:15", and whole days are dropped
			// from the display.
			TimeSpan time = TimeSpan.FromMinutes(int.Parse (appController.Tiempo.text));
			TxtTime.text = time.Hours.ToString("00") + ":" + 
				time.Minutes.ToString("00");
			// The playing flag makes the end screen run only once. If both flags are set in the
			// same frame, the lose screen wins.
			if (appController.GameOver && playing) {
				playing = false;
				LoseTxt.enabled = true;
				LoseTxt.text = "Puntaje: " + appController.Puntaje.text;

				appController.FondoPerder.gameObject.SetActive(true);
				appController.FondoGanar.gameObject.SetActive(false);

				foreach (GameObject ficha in appController.Fichas) {
					ficha.SetActive(false);
				}

				// This is still null if the ranking request has not finished yet.
				RankLoseTxt.text = Memoria_Ranking;
				SceneManager.instance.PlayLoseSound();

			
			}

			if (appController.GameWin && playing) {
				playing = false;
				WinTxt.enabled = true;
				WinTxt.text = "Puntaje: " + appController.Puntaje.text;

				appController.FondoGanar.gameObject.SetActive(true);
				appController.FondoPerder.gameObject.SetActive(false);

				foreach (GameObject ficha in appController.Fichas) {
					ficha.SetActive(false);
				}

				RankWinTxt.text = Memoria_Ranking;
				SceneManager.instance.PlayWinSound();

			}

				
		}

		public void PlayBtnSound() {
			SceneManager.instance.PlayBtnSound ();
		}
			
		/// <summary>
		/// Gets the user's position in the ranking of this game
		/// </summary>
		/// <returns>The user raking.</returns>
		IEnumerator GetGameRaking() {
			//Build the ranking request
			WWWForm userPointsData = new WWWForm();
			userPointsData.AddField("op","getbygame");
			userPointsData.AddField("juego",GLOBAL_CODE);
			
			//Send the request and call the service
			WWW request = new WWW("http://ranking.example/app/ws/ranking.php",userPointsData);//Obj of the server response
			
			yield return request;
			JSONNode jsonRanking = JSON.Parse (request.text); //Get the parsed result
			Debug.Log (PlayerPrefs.GetInt ("UserID") + string.Empty);

			if (!string.IsNullOrEmpty (request.text) && jsonRanking != null) {
				// A match at index i shows place i + 1 out of Count, so i = 2 of 10 entries gives
				// "Eres 3 de 10".
				for (int i = 0; i < jsonRanking.Count; i++) {
					if (int.Parse (jsonRanking [i] ["id_usuarios"] ["id"].Value) == PlayerPrefs.GetInt ("UserID")) {
						Memoria_Ranking = "Eres " + (i + 1) + " de " + jsonRanking.Count;
						break;
					}
				}
			} 

			// This fallback covers an empty response, a failed parse, or the user not being found.
			if (string.IsNullOrEmpty (Memoria_Ranking)) {
				Memoria_Ranking = "Aun no estas en el ranking de este juego";
			}
			SceneManager.instance.debugger += (request.text+"--Succesfull");


		} 

	}	
}
