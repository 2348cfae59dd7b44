/*
 * A placed emote that the user drags on the canvas. A press inside its first CircleCollider2D
 * moves it; a press elsewhere rotates it and scales it between 1 and 2. While one emote is
 * dragged, every other EmoteController is disabled. Each frame, Update turns it half transparent
 * and marks it destructible when it sits below BgLayer's y plus half BgLayer's height. Dropping it
 * there destroys it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EmoteController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public enum ControllerPhase { Static, Moving, Rotating, Scaling }
    public ControllerPhase Phase;

    Vector2 localMousePosition;
    Vector2 initMousePosition;
    Vector2 worldInitPosition;
    /// <summary>
    /// Written every frame by Update and read by OnEndDrag.
    /// </summary>
    bool destructible;

    Vector2 previousPointerPosition = Vector2.zero;

    float delta;
    float normalSize;
    Vector2 nonScaledPosition;
    Vector2 lastMousePosition;
    Vector3 realMouseCanvasPosition, rawMouseCanvasPosition;

    float fromAngle, toAngle;
    Event lastEvent;

    Vector3 worldPressPosition;
    // Use this for initialization
    void Start()
    {
        // Expects two CircleCollider2D components. Both radii are scaled once by width/100, e.g.
        // width 150 multiplies each radius by 1.5.
        GetComponents<CircleCollider2D>()[0].radius *= GetComponent<RectTransform>().rect.width / 100;
        GetComponents<CircleCollider2D>()[1].radius *= GetComponent<RectTransform>().rect.width / 100;
        normalSize = GetComponent<RectTransform>().rect.height;
        // Lets touches drive Input.mousePosition, which OnDrag reads.
        Input.simulateMouseWithTouches = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<RectTransform>().localPosition.y < ((GameObject.Find("BgLayer").GetComponent<RectTransform>().localPosition.y) + GameObject.Find("BgLayer").GetComponent<RectTransform>().rect.height / 2))
        {
            GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            destructible = true;
        }
        else
        {
            GetComponent<Image>().color = Color.white;
            destructible = false;
        }
    }

    bool InsideCircunference(float radius, Vector2 value)
    {
        return Vector2.Distance(GetComponent<RectTransform>().localPosition, value) < radius;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 nonWorldDifference = eventData.position - (Vector2)GetComponent<RectTransform>().localPosition;
        Vector2 worldDifference = Camera.main.ScreenToWorldPoint(eventData.position) - GetComponent<RectTransform>().position;
        worldPressPosition.x = worldDifference.x; worldPressPosition.y = worldDifference.y;
        // Atan(y/x) lies between -π/2 and π/2. It is only compared with the previous value to pick
        // a rotation direction.
        toAngle = Mathf.Atan(worldDifference.y / worldDifference.x);
        Debug.Log(toAngle);
        // Difference in world-space magnitude between the current pointer offset and the press
        // offset. The Rotating case scales it by 20.
        float deltax = (Camera.main.ScreenToWorldPoint(nonWorldDifference).magnitude - Camera.main.ScreenToWorldPoint(initMousePosition).magnitude);
        switch (Phase)
        {
            case ControllerPhase.Moving:
                GetComponent<RectTransform>().position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, GetComponent<RectTransform>().position.z);
                break;
            case ControllerPhase.Rotating:
                // Each drag event turns the emote by a fixed 2.2 degrees. Example: toAngle 0.3
                // after fromAngle 0.2 gives +2.2.
                GetComponent<RectTransform>().Rotate(0, 0, toAngle > fromAngle ? 2.2f : -2.2f);
                GetComponent<RectTransform>().localScale = new Vector3(Mathf.Clamp(GetComponent<RectTransform>().localScale.x + (deltax * 20), 1, 2), Mathf.Clamp(GetComponent<RectTransform>().localScale.y + (deltax * 20), 1, 2), 1);
                break;
            case ControllerPhase.Scaling:
                float distance = Vector2.Distance(GetComponent<RectTransform>().position, Camera.main.ScreenToWorldPoint(Input.mousePosition));
                GetComponent<RectTransform>().localScale = new Vector3(distance < 1 ? 1 : distance > 2 ? 2 : distance, distance < 1 ? 1 : distance > 2 ? 2 : distance, 1);
                break;
        }
        // The current angle becomes the previous one for the next drag event.
        fromAngle = toAngle;
        previousPointerPosition = nonWorldDifference;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

        // Disabled emotes stop running Update and, being disabled behaviours, get no event-system
        // drag calls until OnEndDrag re-enables them.
        foreach (EmoteController cm in FindObjectsOfType<EmoteController>())
        {
            if (cm.gameObject != gameObject)
            {
                cm.enabled = false;
            }
        }

        initMousePosition = eventData.pressPosition - (Vector2)GetComponent<RectTransform>().localPosition;

        worldInitPosition = Camera.main.ScreenToWorldPoint(eventData.pressPosition) - GetComponent<RectTransform>().position;

        // Seeds fromAngle for the first OnDrag comparison.
        fromAngle = Mathf.Atan(worldInitPosition.y / worldInitPosition.x);
        worldPressPosition = Camera.main.ScreenToWorldPoint(eventData.pressPosition);

        // Matching z to the emote's plane makes the Contains test depend only on x and y.
        worldPressPosition.z = GetComponent<RectTransform>().position.z;
        if (GetComponents<CircleCollider2D>()[0].bounds.Contains(worldPressPosition))
        {
            Phase = ControllerPhase.Moving;
            Debug.Log(true);
        }
        else
        {
            Phase = ControllerPhase.Rotating;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        foreach (EmoteController cm in FindObjectsOfType<EmoteController>())
        {
            if (cm.gameObject != gameObject)
            {
                cm.enabled = true;
            }
        }

        // Uses the destructible flag from the most recent Update.
        if (destructible)
        {
            Destroy(gameObject);
        }
        else {
            Phase = ControllerPhase.Static;
            previousPointerPosition = Vector2.zero;
        }
    }
}
