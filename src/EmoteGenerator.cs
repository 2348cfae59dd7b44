/*
 * A palette item the user can drag out onto the main canvas. On drag start it reparents to the
 * canvas and leaves a copy of itself in its old slot. It follows the pointer while dragged. On
 * drop high enough above BgLayer, it spawns the clone prefab with its sprite, size and position.
 * It then returns to its saved parent, position and sibling index, and destroys the slot copy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EmoteGenerator : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    Button emoteButton;
    GameObject reposition, actualReposition;

    public GameObject clone;
    Vector3 permanentPosition;
    Transform permanentParent;
    int indexInParent;

    void Awake()
    {
        emoteButton = GetComponent<Button>();
    }

    void CreateClone()
    {
        GameObject newClone = Instantiate(clone);
        // The clone's name is the sprite name followed by "emote".
        newClone.name = GetComponent<Image>().sprite.name + "emote";
        newClone.GetComponent<Image>().sprite = GetComponent<Image>().sprite;
        newClone.transform.parent = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        // Size comes from this item, and the position is finally set to this item's world position
        // at drop time.
        newClone.GetComponent<RectTransform>().localPosition = Vector3.zero;
        newClone.GetComponent<RectTransform>().localScale = Vector3.one;
        newClone.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetComponent<RectTransform>().rect.width);
        newClone.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GetComponent<RectTransform>().rect.height);
        newClone.GetComponent<RectTransform>().position = GetComponent<RectTransform>().position;
    }

    void Start()
    {
        // The template is this object itself, so the slot copy duplicates its current state,
        // including this component.
        reposition = gameObject;
    }

    void Update()
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Saved before reparenting, because moving to the canvas changes both parent and index.
        indexInParent = transform.GetSiblingIndex();
        permanentParent = transform.parent;
        permanentPosition = GetComponent<RectTransform>().localPosition;
        transform.parent = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        // The copy holds the layout slot, so the other palette items don't shift during the drag.
        actualReposition = Instantiate(reposition);
        actualReposition.transform.parent = permanentParent;
        actualReposition.transform.SetSiblingIndex(indexInParent);
        actualReposition.GetComponent<RectTransform>().localPosition = permanentPosition;
        actualReposition.GetComponent<RectTransform>().localScale = GetComponent<RectTransform>().localScale;

    }

    public void OnDrag(PointerEventData eventData)
    {
        GetComponent<RectTransform>().position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 0);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The item's half height is added to the threshold. Example: BgLayer at y 0, height 400,
        // item height 100 gives a clone only at y of 250 or more.
        if (!(GetComponent<RectTransform>().localPosition.y <
            (GameObject.Find("BgLayer").GetComponent<RectTransform>().localPosition.y) + GameObject.Find("BgLayer").GetComponent<RectTransform>().rect.height / 2 + GetComponent<RectTransform>().rect.height / 2))
        {
            CreateClone();
        }

        // Parent is restored first, so the saved local position and sibling index apply in the
        // original parent.
        transform.parent = permanentParent;
        GetComponent<RectTransform>().localPosition = permanentPosition;
        transform.SetSiblingIndex(indexInParent);
        Destroy(actualReposition);
    }
}
