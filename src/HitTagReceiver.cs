/*
 * Component with two hit callbacks that take a weapon number and have empty bodies.
 */
using UnityEngine;
using OBDATEC.Common;

public class HitTagReceiver : MonoBehaviour
{ 
    
    public void HitTag(int weapon)
    {
    }
   
    public void HitEndTag(int weapon)
    {
    }
    

}
