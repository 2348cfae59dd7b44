/*
 * Drives the scan scene. Awake configures Vuforia keys from AppData and registers this object for
 * cloud recognition results. The player picks a mini-game: online, this switches cloud scanning
 * on, and a recognized target reaches ShowGame through OnNewSearchResult; offline, it loads the
 * game's level directly. ShowGame matches the target name against AppData lists and loads a level,
 * or for videos resolves a URL first and then loads level 10. When online, Start also fetches a
 * ranking and fills the name and score rows.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Vuforia;

namespace Assets.Scripts
{
    public class ScanSceneScript : MonoBehaviour, ICloudRecoEventHandler
    {

        /// <summary>
        /// Button parameters are cast to this enum, so their ints follow this order: Trivia=1 up to
        /// Video=7. For example, 4 selects Memory, which offline loads level 7.
        /// </summary>
        public enum MiniGame { None, Trivia, Portrait, Neon, Memory, Link, Puzzle, Video }
        /// <summary>
        /// Sent as the "juego" field of the ranking request.
        /// </summary>
        public const string GLOBAL_CODE = "GLB";
        /// <summary>
        /// Points to the most recently awakened ScanSceneScript.
        /// </summary>
        public static ScanSceneScript instance;

        /// <summary>
        /// Read by ShowGame to choose which target list to match and which level to load.
        /// </summary>
        public MiniGame gameToFind;

        public CloudRecoBehaviour CloudScanner;

        public GameObject rankingPanel;
        public Text rankingText;
        public bool isShowing;
        /// <summary>
        /// rankingNames and rankingScores are filled in parallel, up to rankingNames.Length.
        /// rankingScores must therefore be at least as long.
        /// </summary>
        public Text[] rankingNames;
        public Text[] rankingScores;

        public void PlayBtnSound()
        {
            SceneManager.instance.PlayBtnSound();
        }

        private void Awake()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            instance = this;
            Time.timeScale = 0;
            // The objects named "ARCamera" and "CloudRecognition" must exist in the scene; the
            // keys come from AppData's "Vuforia" node.
            GameObject.Find("ARCamera").GetComponent<VuforiaBehaviour>().SetAppLicenseKey(SceneManager.AppData["Vuforia"]["LicenseKey"].Value);
            GameObject.Find("CloudRecognition").GetComponent<CloudRecoBehaviour>().SecretKey = SceneManager.AppData["Vuforia"]["SecretKey"].Value;
            GameObject.Find("CloudRecognition").GetComponent<CloudRecoBehaviour>().AccessKey = SceneManager.AppData["Vuforia"]["AccessKey"].Value;
            Time.timeScale = 1;

            // Scanning stays off until the player chooses a game option.
            CloudScanner.CloudRecoEnabled = false;
            // Registering makes Vuforia call this object's ICloudRecoEventHandler methods,
            // including OnNewSearchResult.
            CloudScanner.RegisterEventHandler(this);
        }

        /// <summary>
        /// Vuforia hands each cloud search result here; the found target's name goes to ShowGame.
        /// </summary>
        public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
        {
            ShowGame(targetSearchResult.TargetName);
        }

        private void Start()
        {
            // Video needs an online scan and a URL lookup, so its button only works with internet
            // access.
            GameObject.Find("Video").GetComponent<Button>().interactable = SceneManager.instance.InternetAccess;
            CloudScanner.CloudRecoEnabled = false;
            if (SceneManager.instance.InternetAccess)
            {
                StartCoroutine(GetGameRaking());
            }
            else
            {
                rankingText.text = "Conexion a internet no disponible";
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// Online, this acts as a toggle. The first click enables scanning for the chosen game. A
        /// second click on any option disables scanning and resets to None; it does not switch
        /// games. Offline, Video and None have no case, so clicking them does nothing.
        /// </summary>
        public void OnAnyGameOptionClick(int gameWanted)
        {
            if (SceneManager.instance.InternetAccess)
            {
                if (CloudScanner.CloudRecoEnabled)
                {
                    CloudScanner.CloudRecoEnabled = false;
                    gameToFind = MiniGame.None;
                }
                else
                {
                    CloudScanner.CloudRecoEnabled = true;
                    gameToFind = (MiniGame)gameWanted;
                }
            }
            else
            {
                gameToFind = (MiniGame)gameWanted;
                // Uses the same level numbers as ShowGame.
                switch (gameToFind)
                {
                    case MiniGame.Trivia:
                        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(4));
                        break;
                    case MiniGame.Portrait:
                        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(9));
                        break;
                    case MiniGame.Neon:
                        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(5));
                        break;
                    case MiniGame.Link:
                        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(6));
                        break;
                    case MiniGame.Memory:
                        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(7));
                        break;
                    case MiniGame.Puzzle:
                        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(8));
                        break;
                }
            }
        }

        /// <summary>
        /// Scanning is turned off first, so no further results arrive while a level loads. If no
        /// target matches, nothing loads and scanning stays off; the next option click turns it
        /// back on.
        /// </summary>
        public void ShowGame(string TargetFoundName)
        {
            Debug.Log("showingGame");
            CloudScanner.CloudRecoEnabled = false;
            switch (gameToFind)
            {
                // Every game case except Video matches against AppData's "Trivia" "Targets" list,
                // using the "Name" key.
                case MiniGame.Trivia:
                    for (int i = 0; i < SceneManager.AppData["Trivia"]["Targets"].Count; i++)
                    {
                        if (TargetFoundName == SceneManager.AppData["Trivia"]["Targets"][i]["Name"].Value)
                        {
                            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(4));
                            // This break leaves only the for loop; the case's own break follows.
                            break;
                        }
                    }
                    break;
                case MiniGame.Portrait:
                    for (int i = 0; i < SceneManager.AppData["Trivia"]["Targets"].Count; i++)
                    {
                        if (TargetFoundName == SceneManager.AppData["Trivia"]["Targets"][i]["Name"].Value)
                        {
                            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(9));
                            break;
                        }
                    }
                    break;
                case MiniGame.Neon:
                    for (int i = 0; i < SceneManager.AppData["Trivia"]["Targets"].Count; i++)
                    {
                        if (TargetFoundName == SceneManager.AppData["Trivia"]["Targets"][i]["Name"].Value)
                        {
                            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(5));
                            break;
                        }
                    }
                    break;
                case MiniGame.Link:
                    for (int i = 0; i < SceneManager.AppData["Trivia"]["Targets"].Count; i++)
                    {
                        if (TargetFoundName == SceneManager.AppData["Trivia"]["Targets"][i]["Name"].Value)
                        {
                            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(6));
                            break;
                        }
                    }
                    break;
                case MiniGame.Memory:
                    for (int i = 0; i < SceneManager.AppData["Trivia"]["Targets"].Count; i++)
                    {
                        if (TargetFoundName == SceneManager.AppData["Trivia"]["Targets"][i]["Name"].Value)
                        {
                            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(7));
                            break;
                        }
                    }
                    break;
                case MiniGame.Puzzle:
                    for (int i = 0; i < SceneManager.AppData["Trivia"]["Targets"].Count; i++)
                    {
                        if (TargetFoundName == SceneManager.AppData["Trivia"]["Targets"][i]["Name"].Value)
                        {
                            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(8));
                            break;
                        }
                    }
                    break;
                case MiniGame.Video:
                    // Video entries hold a "Url" and their own "Targets", matched on a lowercase
                    // "name" key.
                    for (int i = 0; i < SceneManager.AppData["Videos"].Count; i++)
                    {
                        for (int diana = 0; diana < SceneManager.AppData["Videos"][i]["Targets"].Count; diana++)
                        {
                            if (TargetFoundName == SceneManager.AppData["Videos"][i]["Targets"][diana]["name"].Value)
                            {

                                // Time stays frozen until OnVideoUrlReady restores it.
                                Time.timeScale = 0;
                                StartCoroutine(YoutubeVideoManager.getVideoDownloadUrl
                                    (SceneManager.AppData["Videos"][i]["Url"].Value,
                                    YoutubeUtils.Getvideoid(SceneManager.AppData["Videos"][i]["Url"].Value),
                                    OnVideoUrlReady));
                                // Stops at the first matching target, so a later entry with the
                                // same target name is never used.
                                return;
                            }
                        }
                    }
                    break;
            }
        }

        public void OpenURL()
        {
            Application.OpenURL("https://www.facebook.com/SamplePage/?fref=ts");
        }

        public void ShowPanel()
        {
            isShowing = !isShowing;
            rankingPanel.SetActive(isShowing);
        }

        /// <summary>
        /// Posts op "getbygame" for GLOBAL_CODE. Each response entry supplies id_usuarios.nombres,
        /// id_usuarios.id and puntaje, and an entry's position is taken as its rank.
        /// </summary>
        IEnumerator GetGameRaking()
        {
            WWWForm userPointsData = new WWWForm();
            userPointsData.AddField("op", "getbygame");
            userPointsData.AddField("juego", GLOBAL_CODE);
            WWW request = new WWW("http://ranking.example/ws/ranking.php", userPointsData);
            yield return request;

            JSONNode jsonRanking = JSON.Parse(request.text);
            // An empty response or "0" counts as having no ranking rows.
            if (request.text != string.Empty && request.text != null && request.text != "0")
            {
                // Rows fill rankingNames and rankingScores while they last; later entries only
                // count for the player's place.
                for (int i = 0; i < jsonRanking.Count; i++)
                {
                    if (i < rankingNames.Length)
                    {
                        rankingNames[i].text = jsonRanking[i]["id_usuarios"]["nombres"].Value;
                        rankingScores[i].text = jsonRanking[i]["puntaje"].Value;
                    }
                    // PlayerPrefs.GetInt returns 0 when "UserID" is unset. int.Parse throws if the
                    // id is not integer text.
                    if (int.Parse(jsonRanking[i]["id_usuarios"]["id"].Value) == PlayerPrefs.GetInt("UserID"))
                    {
                        // Example: match at i=4 of 20 entries gives "Tu puesto es 5 de 20".
                        rankingText.text = "Tu puesto es " + (i + 1) + " de " + jsonRanking.Count;
                        // The loop stops only when the player is found past index 10. A match at
                        // index 10 or earlier lets it go on filling rows.
                        if (i > 10) break;
                    }
                }
            }
            // Shown when no entry matched the player and the text was still empty.
            if (rankingText.text == string.Empty)
            {
                rankingText.text = "Aun no estas en el ranking de este juego";
            }
            SceneManager.instance.debugger += request.text + "--Succesfull";
        }

        /// <summary>
        /// Callback for the video URL lookup. It restores time, stores resultUrl for the video
        /// scene, and loads level 10.
        /// </summary>
        private static void OnVideoUrlReady(string fullurl, string resultUrl)
        {
            Time.timeScale = 1;
            SceneManager.instance.VideoToPlay = resultUrl;
            SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(10));
        }
    }
}
