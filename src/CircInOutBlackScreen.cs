/*
 * Animates all four PercentageStretch edges of this object together from 50 to -50 over one
 * second, starting in Start. iTween passes each value it computes to OnEffectUpdate.
 */
using System.Collections;
using UnityEngine;
using MaterialUI;
public class CircInOutBlackScreen : MonoBehaviour
{
  
    // Use this for initialization
    void Awake ()
    {
       
    }

    private void OnEffectUpdate(float value)
    {
        Debug.Log("val : " + value);
      
        GetComponent<PercentageStretch>().TopPercentage = value;
        GetComponent<PercentageStretch>().BottomPercentage = value;
        GetComponent<PercentageStretch>().LeftPercentage = value;
        GetComponent<PercentageStretch>().RightPercentage = value;
    }

    void Start ()
    {
        // With easeInExpo the value stays near 50 for most of the second and falls quickly at the
        // end.
        iTween.ValueTo(gameObject, new Hashtable { { "from", 50f }, { "to", -50f }, { "time", 1f }, { "onupdate", "OnEffectUpdate" }, { "easetype", iTween.EaseType.easeInExpo } });
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
