/*
 * Runs a timed memory card-matching game across five levels: InitLevel builds a shuffled grid of
 * card pairs, Update counts down the level's time, and EvaluatePair scores each pair of selected
 * cards and moves to the next level once every card is face up. The game is lost when the timer
 * runs out and won after level 5 is cleared; both paths go through GameFinished, which reports the
 * session points and shows the end panel. At start, two coroutines fetch the player's stored total
 * and ranking position so that the end panel can show them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Assets.Scripts;
using SimpleJSON;

public class MemoryGame : MonoBehaviour
{
	public const string MEMORY_CODE = "MRC";
	public const string GLOBAL_CODE = "GLB";
	public Button ComodinButton;

	/// <summary>
	/// Update runs the countdown only in playing; InitLevel holds initializing while it rebuilds
	/// the grid, and GameFinished sets Finished, which stops the timer.
	/// </summary>
	public enum MemoryPhase
	{
		initializing,
		playing,
		Finished
	}

	public MemoryPhase gamePhase;

	#region Public fields
	/// <summary>
	/// img sprites para imagenes del frente de la carta
	/// </summary>
	public Sprite[] CardImages;

	/// <summary>
	/// sprite para imagen de la parte trasera de la carta
	/// </summary>
	public Sprite CardsBack;

	/// <summary>
	/// Prefab de la carta
	/// </summary>
	public GameObject cardPrefab;

	/// <summary>
	/// Lista donde se guardan los prefab instanciados de cartas
	/// </summary>
	[HideInInspector]
	public List<GameObject> cards;

	///<summary>
	/// Panel que contendra las cartas instanciadas
	/// </summary>
	public GameObject CardsPanel;

	/// <summary>
	/// Lista de tipo CardScript de las cartas que estan seleccionadas
	/// </summary>
	[HideInInspector]
	public List<CardScript> SelectedCards;

	/// <summary>
	/// puntos para sumar o restar
	/// </summary>
	[HideInInspector]
	public int points;

	/// <summary>
	/// tiempo que durara el mini juego
	/// </summary>
	public int secondsForLevel = 0;

	/// <summary>
	/// mide el tiempo que ha pasado desde que empezo el mini juego
	/// </summary>
	[HideInInspector]
	public float timeElapsed;

	public Text PointsField;	
	public Text TimeField;	
	public Text LevelField;

	public GameObject bgWin;
	public GameObject bgLose;

	/// <summary>
	/// Text shown on the end panel: set in Start when there is no connection, or by GetGameRaking
	/// to a position or a not-ranked message.
	/// </summary>
	private string memoryRank;
	/// <summary>
	/// Grows by the same amount as points on each match, plus the stored server total once loaded,
	/// so the end panel shows the overall total rather than this session alone.
	/// </summary>
	private int pointsAcumulated;
	#endregion



	#region Private Fields
	[HideInInspector]
	public int level = 1;

	public MemoryGame ()
	{
	}

	#endregion

	void Awake ()
	{
		// Set in Awake so the orientation is fixed before Start sizes the grid from the panel
		// width.
		Screen.orientation = ScreenOrientation.Portrait;
	}

	public void playBtnSound()
	{
		// Guarded because card buttons call this on every click and the manager may be absent.
		if (SceneManager.instance) {
			SceneManager.instance.PlayBtnSound ();
		}
	}
	public void ReturnToMenu()
	{
		// The coroutine is started on the manager so it keeps running when this scene is unloaded.
		SceneManager.instance.StartCoroutine (SceneManager.instance.GotoLevel (3));
	}
	// Use this for initialization
	void Start ()
	{
		// Without a connection, neither fetch runs and pointsAcumulated holds only this session's
		// points.
		if (SceneManager.instance.InternetAccess) {
			StartCoroutine(GetGameRaking());
			StartCoroutine(GetUserPointsAcumulated());
		} else {
			memoryRank = "Conexion a internet no disponible";
		}
		// The joker button stays disabled until InitLevel reaches level 4.
		ComodinButton.interactable = false;
		bgWin.SetActive(false);
		bgLose.SetActive(false);
		// Both lists must exist before InitLevel, which clears them.
		cards = new List<GameObject> ();
		SelectedCards = new List<CardScript> ();
		level = 1;
		InitLevel ();
		PointsField.text = "Puntaje: " + 0;
		LevelField.text = "Nivel: " + 1;
	}
	
	/// <summary>
	/// Reveals one matching pair by simulating clicks: the first face-down card fixes val, and
	/// every later face-down card with that cardID is clicked too. Each ID is dealt exactly twice,
	/// so this clicks the partner. If no card is face down, nothing is clicked and the button is
	/// still disabled.
	/// </summary>
	public void useComodin ()
	{
		int val = -1;
		foreach (var item in cards) {
			if(item.GetComponent<CardScript>().phase == CardScript.CardPhase.back)
			{
				if(val == -1)
				{
					val = item.GetComponent<CardScript>().cardID;
					item.GetComponent<Button>().onClick.Invoke();
				}
				else
				{
					if(item.GetComponent<CardScript>().cardID == val)
					{
						item.GetComponent<Button>().onClick.Invoke();
					}
				}
			}
		}
		ComodinButton.interactable = false;
	}

	// Update is called once per frame
	void Update ()
	{
		if (gamePhase == MemoryPhase.playing) {	
			timeElapsed += Time.deltaTime;			
			// Shows the remaining time as minutes and seconds; e.g. 60 seconds with 12.3 elapsed
			// gives 47.7, shown as 00 : 47.
			TimeField.text = TimeSpan.FromSeconds (  secondsForLevel - timeElapsed).Minutes.ToString ("00") + " : " + TimeSpan.FromSeconds (  secondsForLevel - timeElapsed).Seconds.ToString ("00");
			// Running out of time counts as a loss, so GameFinished gets true.
			if(timeElapsed >= secondsForLevel)
			{
				GameFinished(true);
			}
		}
		
	}
	
	/// <summary>
	/// evalua si las cartas son iguales dependiendo del cardID
	/// </summary>
	public void EvaluatePair ()
	{
		// Expects at least two entries in SelectedCards and compares only the first two.
		bool correctPair = SelectedCards [0].cardID == SelectedCards [1].cardID;
		
		// Kept before the list is cleared so a wrong pair can still be passed to Flip.
		CardScript pair1 = SelectedCards [0];
		CardScript pair2 = SelectedCards [1];
		
		if ( correctPair  ) {
			SelectedCards.Clear ();
			// The reward scales with the level, e.g. 30 × 3 = 90 per pair on level 3.
			points += (30 * level);
			pointsAcumulated += 30 * level;
			PointsField.text = "Puntaje: " + points;
			bool finished = true;
			// The level is complete only when no card in cards is face down. The filler card on
			// level 4 is not in cards, so it never blocks completion.
			foreach (var item in cards) {
				if(item.GetComponent<CardScript>().phase == CardScript.CardPhase.back)
				{
					finished=false;
					break;
				}
			}
			if(finished)
			{
				level++;
				// Clearing level 5 is the win path, so GameFinished gets false.
				if(level > 5)
				{
					GameFinished( false);
				}
				else
				{
					InitLevel();
				}
			}
		} else {
			SelectedCards.Clear ();
			pair1.Flip (false, true);
			pair2.Flip (false, true);
		}
	}
	
	/// <summary>
	/// Only face-down cards become clickable again, so matched cards stay locked.
	/// </summary>
	public void EnableCards ()
	{
		foreach (GameObject obj in cards) {
			if(obj.GetComponent<CardScript>().phase == CardScript.CardPhase.back)
				obj.GetComponent<Button> ().interactable = true;
		}
	}
	
	public void DisableCards ()
	{
		foreach (GameObject obj in cards) {
			obj.GetComponent<Button> ().interactable = false;
		}
	}
	
	/// <summary>
	/// The lose flag only picks which panel and sound to use. The server receives points (this
	/// session), while the panel shows pointsAcumulated.
	/// </summary>
	public void GameFinished (bool lose)
	{
		// Assumes an object named Canvas with an AudioSource exists in the scene.
		GameObject.Find ("Canvas").GetComponent<AudioSource> ().Stop ();
		gamePhase = MemoryPhase.Finished;
		SceneManager.instance.SendUserPointsAcquired (points, GLOBAL_CODE);
		if (lose) {
			SceneManager.instance.PlayLoseSound ();
			bgLose.SetActive(true);
			bgLose.transform.FindChild ("CurrentPoints").GetComponent<Text> ().text = "Puntaje: " + pointsAcumulated;
			bgLose.transform.FindChild ("CurrentRank").GetComponent<Text> ().text = memoryRank;
		} else {
			SceneManager.instance.PlayWinSound ();
			bgWin.SetActive(true);
			bgWin.transform.FindChild ("CurrentPoints").GetComponent<Text> ().text = "Puntaje: " + pointsAcumulated;
			bgWin.transform.FindChild ("CurrentRank").GetComponent<Text> ().text = memoryRank;
		}

	}

	private IEnumerator GetUserPointsAcumulated ()
	{
		//obtener puntaje acumulado por usuario en el juego
		WWWForm userPointsData = new WWWForm ();
		// The fields select the per-user lookup for the global game code under the user id kept in
		// PlayerPrefs.
		userPointsData.AddField ("op", "getbyusergame");
		userPointsData.AddField ("id_usuarios", PlayerPrefs.GetInt ("UserID"));
		userPointsData.AddField ("juego", GLOBAL_CODE);
		WWW request = new WWW ("http://ranking-server.example/ws/ranking.php", userPointsData);
		yield return request;
		// The server answers "0" when the user has no stored total, and nothing when the request
		// fails; the local value is kept in those cases, else the stored total is added to it.
		if (!string.IsNullOrEmpty (request.text) && request.text != "0") {
			JSONNode pointsJson = JSON.Parse(request.text);
			// Adding, rather than assigning, keeps any points already scored while the request was
			// in flight.
			pointsAcumulated += int.Parse (pointsJson["puntaje"].Value);
		}
		Debug.Log ("POINTS LAODED " + pointsAcumulated);
	}
	
	private IEnumerator GetGameRaking ()
	{
		//obtener puntajes de los usuarios por juego
		WWWForm userPointsData = new WWWForm ();
		userPointsData.AddField ("op", "getbygame");
		userPointsData.AddField ("juego", GLOBAL_CODE);
		WWW request = new WWW ("http://ranking-server.example/ws/ranking.php", userPointsData);
		yield return request;
		// Parsed before the empty checks below; the loop only reads it after those checks pass.
		JSONNode jsonRanking = JSON.Parse (request.text);
		Debug.Log (request.text);
		if (request.text != string.Empty && request.text != null && request.text != "0") {
			// The ranking is used in server order: the index of the first entry with the user's id
			// gives the position; e.g. index 2 in a list of 10 gives third of 10.
			for (int i = 0; i < jsonRanking.Count; i++) {
				if (int.Parse (jsonRanking [i] ["id_usuarios"] ["id"].Value) == PlayerPrefs.GetInt ("UserID")) {
					memoryRank = "Eres " + (i + 1) + " de " + jsonRanking.Count;
					break;
				}
			}
		}
		// Covers an empty reply, a reply of zero, and a user who is absent from the list.
		if (string.IsNullOrEmpty (memoryRank)) {
			memoryRank = "Aun no estas en el ranking de este juego";
		}
		SceneManager.instance.debugger += request.text + "--Succesfull";
	}	
	
	/// <summary>
	/// Rebuilds the grid for the current level. The old cards are destroyed, new face-down pairs
	/// are dealt, and the phase returns to playing so the timer restarts from zero.
	/// </summary>
	public void InitLevel ()
	{
		LevelField.text = "Nivel: " + level;
		gamePhase = MemoryPhase.initializing;
		List<int> numbers = new List<int> ();
		cards.Clear ();
		SelectedCards.Clear ();
		// Destroy takes effect at the end of the frame, so the old children are still present
		// while the new cards are added.
		for (int i = 0; i <CardsPanel.transform.childCount; i ++) {
			Destroy( CardsPanel.transform.GetChild(i).gameObject);
		}
		timeElapsed = 0;
		switch (level)
		{
		case 1:
			// Cell width is the panel width minus the side paddings and the gaps between columns,
			// divided by the column count; e.g. width 700, padding 20 and 20, spacing 10 gives
			// (700 − 60) / 3 ≈ 213.3. Level 1 uses three columns, so there are two gaps.
			float cardSize = CardsPanel.GetComponent<RectTransform>().rect.width - ( CardsPanel.GetComponent<GridLayoutGroup>().padding.left + CardsPanel.GetComponent<GridLayoutGroup>().padding.right + CardsPanel.GetComponent<GridLayoutGroup>().spacing.x * 2);
			cardSize /= 3;
			CardsPanel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cardSize,220);
			Debug.Log( cardSize);
			secondsForLevel = 60;
			numbers.Add (0);
			numbers.Add (1);
			numbers.Add (2);
			numbers.Add (3);
			numbers.Add (4);
			numbers.Add (5);
			// i is the pair index: both cards of a pair share CardImages[i] and cardID i, so
			// CardImages needs at least as many sprites as the level has pairs (up to six on level
			// 5).
			for (int i = 0; i< 3; i++) {
				for (int j = 0; j < 2; j++) {
					GameObject card =Instantiate (cardPrefab);
					card.transform.SetParent(CardsPanel.transform);
					// Each card takes a sibling index drawn without repeats from numbers, which
					// scatters the two cards of a pair across the grid.
					int random = UnityEngine.Random.Range(0,numbers.Count);
					card.transform.SetSiblingIndex( numbers[random]);
					numbers.Remove(numbers[random]);
					card.transform.localScale = Vector3.one;
					card.transform.localPosition = Vector3.zero;
					card.GetComponent<CardScript> ().Controller = this;
					card.GetComponent<Image> ().sprite = CardsBack;
					card.GetComponent<CardScript> ().back = CardsBack;
					card.GetComponent<CardScript> ().front = CardImages [i];
					card.GetComponent<CardScript> ().cardID = i;
					// Each card plays the button sound on click; card behaviour itself is handled
					// by CardScript through Controller.
					card.GetComponent<Button>().onClick.AddListener(playBtnSound);
					cards.Add (card);
				}
			}
			break;
		case 2:
			secondsForLevel = 55;
			// Levels 2 to 5 use four columns, so three gaps are subtracted.
			cardSize = CardsPanel.GetComponent<RectTransform>().rect.width - ( CardsPanel.GetComponent<GridLayoutGroup>().padding.left + CardsPanel.GetComponent<GridLayoutGroup>().padding.right + CardsPanel.GetComponent<GridLayoutGroup>().spacing.x * 3);
			cardSize /= 4;
			CardsPanel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cardSize,170.5f);
			numbers.Add (0);
			numbers.Add (1);
			numbers.Add (2);
			numbers.Add (3);
			numbers.Add (4);
			numbers.Add (5);
			numbers.Add (6);
			numbers.Add (7);
			for (int i = 0; i< 4; i++) {
				for (int j = 0; j < 2; j++) {
					GameObject card =Instantiate (cardPrefab);
					card.transform.SetParent(CardsPanel.transform);
					int random = UnityEngine.Random.Range(0,numbers.Count);
					card.transform.SetSiblingIndex( numbers[random]);
					numbers.Remove(numbers[random]);
					card.transform.localScale = Vector3.one;
					card.transform.localPosition = Vector3.zero;
					card.GetComponent<CardScript> ().Controller = this;
					card.GetComponent<Image> ().sprite = CardsBack;
					card.GetComponent<CardScript> ().back = CardsBack;
					card.GetComponent<CardScript> ().front = CardImages [i];
					card.GetComponent<CardScript> ().cardID = i;
					card.GetComponent<Button>().onClick.AddListener(playBtnSound);
					cards.Add (card);
				}
			}
			break;
		case 3:
			secondsForLevel = 40;
			cardSize = CardsPanel.GetComponent<RectTransform>().rect.width - ( CardsPanel.GetComponent<GridLayoutGroup>().padding.left + CardsPanel.GetComponent<GridLayoutGroup>().padding.right + CardsPanel.GetComponent<GridLayoutGroup>().spacing.x * 3);
			cardSize /= 4;
			CardsPanel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cardSize,170.5f);
			// Vertical padding centres the eight cards on level 3. Levels 4 and 5 reset it to
			// zero, and levels 1 and 2 leave it as it is.
			CardsPanel.GetComponent<GridLayoutGroup>().padding.top = 135;
			CardsPanel.GetComponent<GridLayoutGroup>().padding.bottom =135;
			numbers.Add (0);
			numbers.Add (1);
			numbers.Add (2);
			numbers.Add (3);
			numbers.Add (4);
			numbers.Add (5);
			numbers.Add (6);
			numbers.Add (7);
			for (int i = 0; i< 4; i++) {
				for (int j = 0; j < 2; j++) {
					GameObject card =Instantiate (cardPrefab);
					card.transform.SetParent(CardsPanel.transform);
					int random = UnityEngine.Random.Range(0,numbers.Count);
					card.transform.SetSiblingIndex( numbers[random]);
					numbers.Remove(numbers[random]);
					card.transform.localScale = Vector3.one;
					card.transform.localPosition = Vector3.zero;
					card.GetComponent<CardScript> ().Controller = this;
					card.GetComponent<Image> ().sprite = CardsBack;
					card.GetComponent<CardScript> ().back = CardsBack;
					card.GetComponent<CardScript> ().front = CardImages [i];
					card.GetComponent<CardScript> ().cardID = i;
					card.GetComponent<Button>().onClick.AddListener(playBtnSound);
					cards.Add (card);
				}
			}
			break;

		case 4:
			// The joker is enabled only on levels 4 and 5; useComodin disables it again after one
			// use.
			ComodinButton.interactable = true;
			secondsForLevel = 30;
			cardSize = CardsPanel.GetComponent<RectTransform>().rect.width - ( CardsPanel.GetComponent<GridLayoutGroup>().padding.left + CardsPanel.GetComponent<GridLayoutGroup>().padding.right + CardsPanel.GetComponent<GridLayoutGroup>().spacing.x * 3);
			cardSize /= 4;
			CardsPanel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cardSize,170);
			CardsPanel.GetComponent<GridLayoutGroup>().padding.top = 0;
			CardsPanel.GetComponent<GridLayoutGroup>().padding.bottom =0;
			numbers.Add (0);
			numbers.Add (1);
			numbers.Add (2);
			numbers.Add (3);
			numbers.Add (4);
			numbers.Add (5);
			numbers.Add (6);
			numbers.Add (7);
			numbers.Add (8);
			numbers.Add (9);
			for (int i = 0; i< 5; i++) {
				for (int j = 0; j < 2; j++) {
					GameObject card =Instantiate (cardPrefab);
					card.transform.SetParent(CardsPanel.transform);
					int random = UnityEngine.Random.Range(0,numbers.Count);
					card.transform.SetSiblingIndex( numbers[random]);
					numbers.Remove(numbers[random]);
					card.transform.localScale = Vector3.one;
					card.transform.localPosition = Vector3.zero;
					card.GetComponent<CardScript> ().Controller = this;
					card.GetComponent<Image> ().sprite = CardsBack;
					card.GetComponent<CardScript> ().back = CardsBack;
					card.GetComponent<CardScript> ().front = CardImages [i];
					card.GetComponent<CardScript> ().cardID = i;
					card.GetComponent<Button>().onClick.AddListener(playBtnSound);
					cards.Add (card);
				}
			}
			// A blank cell placed after the ten real cards. Its image and CardScript are off, and
			// it is never added to cards, so scoring, EnableCards and useComodin ignore it.
			GameObject emptyCard =Instantiate (cardPrefab);
			emptyCard.transform.SetParent(CardsPanel.transform);
			emptyCard.transform.SetSiblingIndex(11);
			emptyCard.transform.localScale = Vector3.one;
			emptyCard.transform.localPosition = Vector3.zero;
			emptyCard.GetComponent<Image>().enabled = false;
			emptyCard.GetComponent<CardScript>().enabled = false;
			break;
		case 5:
			ComodinButton.interactable = true;
			secondsForLevel = 25;
			cardSize = CardsPanel.GetComponent<RectTransform>().rect.width - ( CardsPanel.GetComponent<GridLayoutGroup>().padding.left + CardsPanel.GetComponent<GridLayoutGroup>().padding.right + CardsPanel.GetComponent<GridLayoutGroup>().spacing.x * 3);
			cardSize /= 4;
			CardsPanel.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cardSize,170);
			CardsPanel.GetComponent<GridLayoutGroup>().padding.top = 0;
			CardsPanel.GetComponent<GridLayoutGroup>().padding.bottom =0;
			numbers.Add (0);
			numbers.Add (1);
			numbers.Add (2);
			numbers.Add (3);
			numbers.Add (4);
			numbers.Add (5);
			numbers.Add (6);
			numbers.Add (7);
			numbers.Add (8);
			numbers.Add (9);
			numbers.Add (10);
			numbers.Add (11);
			// Level 5 deals six pairs into twelve cells, filling the four-column grid without a
			// blank cell.
			for (int i = 0; i< 6; i++) {
				for (int j = 0; j < 2; j++) {
					GameObject card =Instantiate (cardPrefab);
					card.transform.SetParent(CardsPanel.transform);
					int random = UnityEngine.Random.Range(0,numbers.Count);
					card.transform.SetSiblingIndex( numbers[random]);
					numbers.Remove(numbers[random]);
					card.transform.localScale = Vector3.one;
					card.transform.localPosition = Vector3.zero;
					card.GetComponent<CardScript> ().Controller = this;
					card.GetComponent<Image> ().sprite = CardsBack;
					card.GetComponent<CardScript> ().back = CardsBack;
					card.GetComponent<CardScript> ().front = CardImages [i];
					card.GetComponent<CardScript> ().cardID = i;
					card.GetComponent<Button>().onClick.AddListener(playBtnSound);
					cards.Add (card);
				}
			}
			break;
		}
		// Set only after all cards exist, so Update does not count time while the grid is being
		// built.
		gamePhase = MemoryPhase.playing;
	}
}
