/*
 * Registers this object's Button with Audio on Awake. On click it plays the click sound and
 * toggles mute.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterToMute : MonoBehaviour
{
    
    void Awake()
    {
        Audio.instance.RegisterToMute(GetComponent<Button>());
    }
    public void MuteOnClick()
    {        
        Audio.instance.playSound("Click");
        Audio.instance.MuteButton();
    }


}
