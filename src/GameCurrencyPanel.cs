using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's currency, PlayerPrefs "cur".
/// </summary>
public class GameCurrencyPanel : MonoBehaviour
{
    public Text Amount;

    void OnEnable()
    {
        UpdateAmount();
    }

    public void UpdateAmount()
    {
        Amount.text = PlayerPrefs.GetInt("cur").ToString();
    }
}
