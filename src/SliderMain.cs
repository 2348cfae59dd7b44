/*
 * Holds grid and puzzle materials plus a layer mask, and becomes valid once Start runs.
 */
using UnityEngine;

public class SliderMain : MonoBehaviour
{

    public Material grid;
    public Material puzzle;

    private bool _isValid;
    public bool isValid { get { return _isValid; } }

    public int layerMask = 31;

    void Start()
    {
        _isValid = true;
    }
}
