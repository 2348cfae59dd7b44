using UnityEngine;

/// <summary>
/// Clicking this object passes its parent object to AppController.SetState.
/// </summary>
public class AnversoController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnMouseDown()
    {
        Debug.Log("Click");
        // Needs a collider on this object and an object named AppController in the scene.
        GameObject.Find("AppController").GetComponent<AppController>().SetState(gameObject.transform.parent.gameObject);
    }
}
