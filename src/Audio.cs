using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays sounds by name unless muted. The mute state is kept in PlayerPrefs "mute" and shown on
/// every registered mute button.
/// </summary>
public class Audio : MonoBehaviour
{
    public static Audio instance;
    public Sprite SoundOn, SoundOff;
    List<Button> muteButtons = new List<Button>();

    void Awake()
    {
        instance = this;
    }

    bool IsMuted()
    {
        return PlayerPrefs.GetInt("mute") == 1;
    }

    public void playSound(string name)
    {
        if (IsMuted())
        {
            return;
        }
        Debug.Log("Sound: " + name);
    }

    public void RegisterToMute(Button button)
    {
        muteButtons.Add(button);
        DrawButton(button);
    }

    public void MuteButton()
    {
        PlayerPrefs.SetInt("mute", IsMuted() ? 0 : 1);
        foreach (var button in muteButtons)
        {
            DrawButton(button);
        }
    }

    void DrawButton(Button button)
    {
        button.GetComponent<Image>().sprite = IsMuted() ? SoundOff : SoundOn;
    }
}
