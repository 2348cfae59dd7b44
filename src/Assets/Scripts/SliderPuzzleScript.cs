/*
 * Runs a timed sliding-puzzle game of up to five levels and shows a win or lose panel at the end.
 * Each frame, Update checks the puzzle held by the DemoSlide controller. A solve awards points and
 * calls MayorNivel, which builds the next, shorter-timed level. A timeout or clearing the last
 * level calls GameFinished, which sends the session score and fills the end panel. When online,
 * Start launches two coroutines against a ranking web service that fill in the player's rank text
 * and add the player's stored total to the points shown at the end.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class SliderPuzzleScript : MonoBehaviour
    {
        public const string PUZZLE_CODE = "PZL";
        public const string GLOBAL_CODE = "GLB";

        public Text TimeText;
        public GameObject PuzzlePreview;
        public DemoSlide puzzleController;
        public Text txtPoints;
        public int Nivel = 1;
        public int Puntaje;
        public float timeElapsed = 0.0f;
        private int secondsForPuzzle = 300;
        public GameObject BgWin;
        public GameObject BgLose;
        /// <summary>
        /// Update only advances the game while this is playing, and GameFinished switches it to
        /// gameOver, so the end of a game runs once and the timer freezes.
        /// </summary>
        public PuzzlePhase phase = PuzzlePhase.playing;
        /// <summary>
        /// Ends up holding either the rank line from GetGameRaking, the offline message from Start
        /// or the fallback text, and it is copied into whichever end panel is shown.
        /// </summary>
        private string Puzzle_Ranking = String.Empty;
        /// <summary>
        /// Counts this session's level points plus the stored total fetched from the server; the
        /// end panels show this value rather than Puntaje.
        /// </summary>
        private int pointsAcumulated = 0;

        public void PlayBtnSound() { SceneManager.instance.PlayBtnSound(); }
        public void ReturnToMenu() { SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(3)); }

        /// <summary>
        /// Hides the puzzle preview and the image and both texts of the win and lose panels, so
        /// that only GameFinished makes them visible.
        /// </summary>
        void Awake()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            Input.simulateMouseWithTouches = true;
            PuzzlePreview.SetActive(false);
            //PANEL DE WIN
            BgWin.GetComponent<Image>().enabled = false;
            BgWin.transform.FindChild("CurrentPoints").GetComponent<Text>().enabled = false;
            BgWin.transform.FindChild("CurrentRank").GetComponent<Text>().enabled = false;
            //PANEL DE LOSE
            BgLose.GetComponent<Image>().enabled = false;
            BgLose.transform.FindChild("CurrentPoints").GetComponent<Text>().enabled = false;
            BgLose.transform.FindChild("CurrentRank").GetComponent<Text>().enabled = false;
        }

        // Use this for initialization
        void Start()
        {
            // Without internet the ranking text is set directly, and the stored total is never
            // fetched, so the end panel shows only this session's points.
            if (SceneManager.instance.InternetAccess)
            {
                StartCoroutine(GetGameRaking());
                StartCoroutine(GetUserPointsAcumulated());
            }
            else
            {
                Puzzle_Ranking = "Conexion a internet no disponible";
            }
        }

        public void SS()
        {
            puzzleController.slidingPuzzle.Solved = true;
        }
        // Update is called once per frame
        void Update()
        {
            if (phase == PuzzlePhase.playing)
            {
                if (puzzleController.slidingPuzzle.Solved == true)
                {
                    // Each solved level is worth (Nivel + 1) * 50 points, so solving level 1 gives
                    // 100 and solving level 5 gives 300.
                    Puntaje = Puntaje + ((Nivel + 1) * 50);

                    //AGREGANDO PUNTOS A LA VARIABLE DE PUNTAJE 
                    pointsAcumulated += ((Nivel + 1) * 50);

                    txtPoints.text = "Puntaje: " + Puntaje;
                    // The timer is reset before the next level is built, so the new level starts
                    // with its full time.
                    timeElapsed = 0;
                    MayorNivel();
                }
                else
                {
                    Debug.Log("asdasdasd");
                    timeElapsed += Time.deltaTime;
                    // Shows the remaining time as minutes and seconds; for example, 300 seconds
                    // minus 45.7 elapsed is 254.3, which displays as 04 : 14.
                    TimeText.text = System.TimeSpan.FromSeconds(secondsForPuzzle - timeElapsed).Minutes.ToString("00") + " : " +
                            System.TimeSpan.FromSeconds(secondsForPuzzle - timeElapsed).Seconds.ToString("00");
                    // Running out of time ends the game as a loss, with whatever points were
                    // earned so far.
                    if (timeElapsed >= (secondsForPuzzle))
                    {
                        GameFinished(true);
                    }
                }
            }
        }

        public void MayorNivel()
        {
            Nivel++;
            // Levels 2 to 5 rebuild the puzzle through the controller; once Nivel reaches 6, the
            // game counts as won.
            if (Nivel <= 5)
            {
                puzzleController.Pieces();

                puzzleController.Puzzle();
                int timePerLevel = 45;
                // Time shrinks by 45 seconds per level: level 2 gets 255 seconds and level 5 gets
                // 120, and level 1's starting 300 fits the same formula.
                secondsForPuzzle = (345 - (Nivel * timePerLevel));

            }
            else
            {
                GameFinished(false);
            }

        }

        public void ShowPreview()
        {
            PuzzlePreview.SetActive(true);
            PuzzlePreview.GetComponent<RawImage>().texture = puzzleController.slidingPuzzle.image;
        }

        /// <summary>
        /// The lose flag picks the panel and sound; true comes from a timeout and false from
        /// clearing level 5.
        /// </summary>
        public void GameFinished(bool lose)
        {
            HideGrid();
            phase = PuzzlePhase.gameOver;

            //saving game points
            SceneManager.instance.SendUserPointsAcquired(Puntaje, GLOBAL_CODE);

            GameObject.Find("Canvas").GetComponent<AudioSource>().Stop();

            if (lose)
            {
                SceneManager.instance.PlayLoseSound();

                BgLose.GetComponent<Image>().enabled = true;
                BgLose.transform.FindChild("CurrentPoints").GetComponent<Text>().enabled = true;
                BgLose.transform.FindChild("CurrentRank").GetComponent<Text>().enabled = true;
                BgLose.transform.FindChild("CurrentPoints").GetComponent<Text>().text = "Puntaje: " + pointsAcumulated;
                BgLose.transform.FindChild("CurrentRank").GetComponent<Text>().text = Puzzle_Ranking;
            }
            else
            {
                SceneManager.instance.PlayWinSound();

                BgWin.GetComponent<Image>().enabled = true;
                BgWin.transform.FindChild("CurrentPoints").GetComponent<Text>().enabled = true;
                BgWin.transform.FindChild("CurrentRank").GetComponent<Text>().enabled = true;
                BgWin.transform.FindChild("CurrentPoints").GetComponent<Text>().text = "Puntaje: " + pointsAcumulated;
                BgWin.transform.FindChild("CurrentRank").GetComponent<Text>().text = Puzzle_Ranking;
            }
        }
        public void HideGrid()
        {
            puzzleController.puzzle.transform.FindChild("grid").GetComponent<MeshRenderer>().enabled = false;
        }
        public void ShowGrid()
        {
            puzzleController.puzzle.transform.FindChild("grid").GetComponent<MeshRenderer>().enabled = true;
        }

        IEnumerator GetUserPointsAcumulated()
        {
            WWWForm userPointsData = new WWWForm();
            userPointsData.AddField("op", "getbyusergame");
            userPointsData.AddField("id_usuarios", PlayerPrefs.GetInt("UserID"));
            userPointsData.AddField("juego", GLOBAL_CODE);

            //Ejecución de nuestro web service
            WWW request = new WWW("http://ranking.example/ws/ranking.php", userPointsData);
            yield return request;

            // An empty reply or the reply "0" means there is no stored total, and the in-session
            // points are left unchanged.
            if (!string.IsNullOrEmpty(request.text) && request.text != "0")
            {
                var pointsJson = SimpleJSON.JSON.Parse(request.text);
                pointsAcumulated += int.Parse(pointsJson["puntaje"].Value);
            }

            Debug.Log("POINTS LAODED");
        }
        IEnumerator GetGameRaking()
        {
            WWWForm userPointsData = new WWWForm();
            userPointsData.AddField("op", "getbygame");
            userPointsData.AddField("juego", GLOBAL_CODE);

            //Ejecución de nuestro web service
            WWW request = new WWW("http://ranking.example/ws/ranking.php", userPointsData);
            yield return request;
            var jsonRanking = SimpleJSON.JSON.Parse(request.text);
            Debug.Log(request.text);
            // The reply is parsed as an array of entries, and an entry's index plus one gives the
            // player's 1-based position.
            if (request.text != string.Empty && request.text != null && request.text !="0")
            {
                for (int i = 0; i < jsonRanking.Count; i++)
                {
                    // Entries are compared with the stored UserID, and the loop stops at the first
                    // match.
                    if (int.Parse(jsonRanking[i]["id_usuarios"]["id"].Value) == PlayerPrefs.GetInt("UserID"))
                    {
                        Puzzle_Ranking = "Eres " + (i + 1) + " de " + jsonRanking.Count;
                        break;
                    }
                }
            }
            // If no entry matched, or the reply was empty or "0", the ranking text is still empty
            // and gets the not-ranked message instead.
            if (Puzzle_Ranking == String.Empty)
            {
                Puzzle_Ranking = "Aun no estas en el ranking de este juego";
            }
            SceneManager.instance.debugger += request.text + "--Succesfull";
        }

        public enum PuzzlePhase
        {
            playing,
            gameOver
        }

    }
}
