/*
 * Builds a horizontal banner slider from the "Sliders" array of SceneManager.AppData. Awake widens
 * this content strip to fit every slide, freezes game time, and starts one download coroutine per
 * slide. Each coroutine turns its image into a sprite on a SliderBanner instance and inserts it
 * among the siblings already loaded. Time.timeScale returns to 1 when the coroutine for the
 * highest index finishes, whatever order the others finish in.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class ContentLoader : MonoBehaviour
    {
        /// <summary>
        /// Prefab for one slide; the code expects it to have RectTransform, Image and LayoutElement
        /// components.
        /// </summary>
        public GameObject SliderBanner;

        /// <summary>
        /// Array of slide entries; only each entry's "url" is read.
        /// </summary>
        private JSONNode SliderData;
        /// <summary>
        /// Set from the grandparent's width in Awake. Each loaded banner later overwrites it with
        /// its own width, but only Awake's sizing uses it.
        /// </summary>
        private float referenceWidth;
        /// <summary>
        /// Indexes of the banners placed so far. It is kept sorted, so an index's position in this
        /// list is its sibling index.
        /// </summary>
        private List<int> loadedIndexes = new List<int>();
        private void Awake()
        {
            SliderData = SceneManager.AppData["Sliders"];
            referenceWidth = transform.parent.parent.GetComponent<RectTransform>().rect.width;
            Debug.Log(referenceWidth);
            // Width is count times the viewport width plus spacing between items, e.g. 3 slides
            // at 400 with spacing 10 gives 1200 + 20 = 1220.
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (SliderData.Count * referenceWidth)
                + ((SliderData.Count - 1) * GetComponent<HorizontalLayoutGroup>().spacing));
            Debug.Log(GetComponent<RectTransform>().rect.width);
            // Game time stays frozen until the banner with the last index arrives.
            Time.timeScale = 0;
            for (int i = 0; i < SliderData.Count; i++)
            {
                StartCoroutine(LoadSlider(i, SliderData[i]["url"].Value));
            }
        }

        /// <summary>
        /// Downloads are concurrent, so banners may finish out of order; each goes after the loaded
        /// banners of lower index, so the final order is the data order.
        /// </summary>
        IEnumerator LoadSlider(int index, string url)
        {
            WWW request = new WWW(url);
            yield return request;
            Debug.Log(url+"---------------------------------------");
            // Placeholder size; LoadImageIntoTexture replaces it with the image's own dimensions.
            Texture2D textBanner = new Texture2D(100, 100);
            request.LoadImageIntoTexture(textBanner);
            GameObject newBanner = Instantiate(SliderBanner);
            referenceWidth = newBanner.GetComponent<RectTransform>().rect.width;
            newBanner.GetComponent<Image>().sprite = Sprite.Create(textBanner, new Rect(0, 0, textBanner.width, textBanner.height), new Vector2(0.5f, 0.5f));
            newBanner.transform.SetParent(transform);
            newBanner.transform.localScale = Vector3.one;
            // One banner fills the viewport width, so each slide takes one full page of the strip.
            newBanner.GetComponent<LayoutElement>().minWidth = transform.parent.parent.GetComponent<RectTransform>().rect.width;
            loadedIndexes.Add(index);
            loadedIndexes.Sort();
            // Example: banners 0 and 2 are loaded when 1 arrives; the list becomes 0,1,2, so
            // banner 1 gets sibling index 1.
            newBanner.transform.SetSiblingIndex(loadedIndexes.IndexOf(index));
            newBanner.transform.localPosition = new Vector3(newBanner.transform.localPosition.x, newBanner.transform.localPosition.y, 0);
            // Only the highest index triggers this, so a failed or late download of a lower index
            // doesn't delay it.
            if (index >= SliderData.Count-1)
            {
                Time.timeScale = 1;
                SceneManager.instance.debugger = "SlidesLOADED";
            }
        }
    }
}
