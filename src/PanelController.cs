using UnityEngine;

/// <summary>
/// The map's panels.
/// </summary>
public class PanelController : MonoBehaviour
{
    public static PanelController instance;
    public GameCurrencyPanel GameCurrencyPanel;

    void Awake()
    {
        instance = this;
    }
}
