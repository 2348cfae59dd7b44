/*
 * Sizes a UI rect on every render, either by percentage margins inside its parent or by fixed
 * preferred sizes, and drives the AspectRatioFitter on the same object. OnRenderObject runs the
 * whole pass in order: it may first copy the main canvas size into the preferred fields, then sets
 * up the fitter for the screen's shape, then resizes. Because of ExecuteInEditMode it also updates
 * the layout in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (RectTransform))]
[ExecuteInEditMode]
[RequireComponent(typeof(AspectRatioFitter))]
public class PercentageStretch : MonoBehaviour 
{

    /// <summary>
    /// Margins in percent of the parent's size; the size on each axis is 100 minus the opposite
    /// pair.
    /// </summary>
    public float TopPercentage;
    public float BottomPercentage;
    public float RightPercentage;
    public float LeftPercentage;

    private Rect rect;
    private Rect parentRect;
    public bool PreserveAspect;
    public float PortraitAspect;
    public float LandscapeAspect;
    /// <summary>
    /// A nonzero preferred size replaces percentage sizing on that axis; the margins are used only
    /// when both preferred sizes are zero.
    /// </summary>
    public float PrefferedWidth;
    public float PrefferedHeight;
    public bool UseScreenHeight;
    public bool UseScreenWidth;

	void Awake () 
    {
	
	}

    void Start()
    {

    }

    void OnRenderObject()
    {
        
        // The canvas height is written into the preferred field on each render, which makes it
        // nonzero and so turns off percentage sizing below.
        if(UseScreenHeight)
        {
            PrefferedHeight = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>().rect.height;
        }
        if(UseScreenWidth)
        {
            PrefferedWidth = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>().rect.width;
        }
        
        // PreserveAspect only sets the starting state: the branches below can turn the fitter off
        // but never back on.
        GetComponent<AspectRatioFitter>().enabled = PreserveAspect;
        
        // A square screen counts as portrait. A zero aspect for the screen's shape disables the
        // fitter.
        if(Screen.width > Screen.height)
        {
            //Landscape
            if(LandscapeAspect>0)
            {
                GetComponent<AspectRatioFitter>().aspectRatio = LandscapeAspect;
            }
            else
            {
                GetComponent<AspectRatioFitter>().enabled = false;
            }
           
        }
        else
        {
            //PortraitAspect
            if(PortraitAspect>0)
            {
                GetComponent<AspectRatioFitter>().aspectRatio = PortraitAspect;
            }else
            {
                GetComponent<AspectRatioFitter>().enabled = false;
            }
           
        }
        
        

        if(PrefferedHeight==0 && PrefferedWidth==0)
        {
            // Example: parent width 800, Left 10, Right 20 gives 800 * 70 / 100 = 560.
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, transform.parent.GetComponent<RectTransform>().rect.width * (100 - RightPercentage - LeftPercentage) / 100);
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, transform.parent.GetComponent<RectTransform>().rect.height * (100 - TopPercentage - BottomPercentage) / 100);
            // Offsets the position by half the difference of opposite margins: with width 800,
            // Left 10, Right 20, x = 40 - 80 = -40.
            GetComponent<RectTransform>().localPosition = new Vector3(transform.parent.GetComponent<RectTransform>().rect.width * LeftPercentage / 200 - transform.parent.GetComponent<RectTransform>().rect.width * RightPercentage / 200, transform.parent.GetComponent<RectTransform>().rect.height * BottomPercentage / 200 - transform.parent.GetComponent<RectTransform>().rect.height * TopPercentage / 200
            , 0);
        
        }else
        {
            // Only nonzero axes are set and the position is untouched, so the other axis keeps its
            // last size.
            if(PrefferedWidth!=0)
            {
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, PrefferedWidth);
            }
            
            if (PrefferedHeight!= 0)
            {
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, PrefferedHeight);
            }
        }
       
    }
	
}
