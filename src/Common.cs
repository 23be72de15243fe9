using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-wide displays; CurrencyText shows PlayerPrefs "cur".
/// </summary>
public class Common : MonoBehaviour
{
    public static Common instance;
    public Text CurrencyText;

    void Awake()
    {
        instance = this;
        RefreshCurrency();
    }

    public void RefreshCurrency()
    {
        CurrencyText.text = PlayerPrefs.GetInt("cur").ToString();
    }
}
