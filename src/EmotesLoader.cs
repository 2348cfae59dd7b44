using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

/// <summary>
/// Fills the palette with one button per sprite and stretches the container to fit them.
/// </summary>
public class EmotesLoader : MonoBehaviour
{
    public Sprite[] Emotes;
    public GameObject EmotePrefab;
    GameObject[] Emoticons;
    float _sizeReference, _childSize;

    void Awake()
    {
        Emoticons = new GameObject[Emotes.Length];

        for (int i = 0; i < Emoticons.Length; i++)
        {
            Emoticons[i] = Instantiate(EmotePrefab);
            _sizeReference = Emoticons[i].GetComponent<RectTransform>().rect.height;
            Emoticons[i].GetComponent<Image>().sprite = Emotes[i];
            Emoticons[i].GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>());
            Emoticons[i].GetComponent<RectTransform>().localScale = Vector3.one;
        }
        // Needs at least one sprite, otherwise this indexing throws.
        _childSize = Emoticons[0].GetComponent<RectTransform>().rect.height;

        Debug.Log(_sizeReference);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Width equals n times the child height, plus left and right padding once, plus (n-1)
        // spacings, with child height used as width. For 4 sprites at 100, padding 5 and 5,
        // spacing 10, that gives 4*100+10+30 = 440.
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
            (_childSize * Emotes.Length) + GetComponent<HorizontalLayoutGroup>().padding.right + GetComponent<HorizontalLayoutGroup>().padding.left
            + (GetComponent<HorizontalLayoutGroup>().spacing * (Emotes.Length - 1)));
    }
}
