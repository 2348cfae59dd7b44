/*
 * Button handler that logs in through the Facebook SDK with read permissions, then asks the Graph
 * API for the user's id, name and email. It posts these as an "add" form through
 * SceneManager.sendUserFBData and loads level 2.
 */
using Facebook;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    [RequireComponent(typeof(Button))]
    public class FBLoginButton : MonoBehaviour
    {

        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void LoginToFacebook()
        {
            // A cancelled or failed login, or a failed API call, registers no one and stays here.
            FB.Login("user_birthday, user_about_me, email, public_profile", result =>
            {
                if (result.Error != null || !FB.IsLoggedIn)
                    return;
                FB.API("/me?fields=id,name,email", HttpMethod.GET, resultAPI =>
                {
                    if (resultAPI.Error != null)
                        return;
                    WWWForm form = new WWWForm();
                    JSONNode jsonResponse = JSON.Parse(resultAPI.Text);
                    // The name is split on spaces and only the first two parts are used. For
                    // example, "Ana Maria Lopez" gives nombres "Ana" and apellidos "Maria"; a
                    // one-word name leaves apellidos empty.
                    string[] nameParts = jsonResponse["name"].Value.Split(' ');
                    form.AddField("op", "add");
                    form.AddField("nombres", nameParts[0]);
                    form.AddField("apellidos", nameParts.Length > 1 ? nameParts[1] : string.Empty);
                    form.AddField("email", jsonResponse["email"].Value);
                    form.AddField("fbid", jsonResponse["id"].Value);
                    // Both coroutines run on SceneManager.instance, not this component. The level
                    // load starts in the same call, without waiting for the upload to finish.
                    SceneManager.instance.StartCoroutine(SceneManager.instance.sendUserFBData(form));
                    SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(2));
                });

            });
        }
    }
}
