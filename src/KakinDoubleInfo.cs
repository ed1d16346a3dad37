/*
 * Holds one info panel's root object, labels and sprites.
 */
using UnityEngine;

public class KakinDoubleInfo : MonoBehaviour {

    public GameObject CurrentObj;
    public UILabel[] Labels;
    public UISprite[] Sprites;

}
