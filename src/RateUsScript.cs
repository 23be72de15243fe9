/*
 * Counts sessions in PlayerPrefs and, on qualifying ones, shows this panel through its MenuPanel;
 * otherwise it deactivates the panel. While enabled it may show a reward offer. Clicking rate
 * opens the store page for this app's bundle id, and if the offer was visible it pays 50 currency
 * once and refreshes the currency displays.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rate-us prompt. Start and ManageStart both call StartOnce, and the started flag lets only the first
/// call run.
/// </summary>
public class RateUsScript : MonoBehaviour, IManageStart
{

    public static RateUsScript instance;
    public bool IsShowingRateUs;
    public bool isGame;
    public GameObject Offer;
    private bool offerIsShowen;
    public GameObject MapRateUsButton;
    public Text RateUsB;
    bool started;
    public override string ToString()
    {
        return gameObject.name;
    }
    public int Priority()
    {
        return 1;
    }

    public void ManageStart()
    {
        StartOnce();
    }

    void Start()
    {
        StartOnce();
    }

    void StartOnce()
    {
        if (started)
        {
            return;
        }
        started = true;
        instance = this;
        if (isGame)
        {
            return;
        }
        IsShowingRateUs = false;

        // Counted only when isGame is false. The prompt shows only when the count is at least 10
        // and leaves remainder 3 mod 5, that is on sessions 13, 18, 23 and so on. It also requires
        // "urgm" not to be 1 and "lstgmwn" not to be 0.
        var timesCompleteSession = PlayerPrefs.GetInt("msc")+1;
        PlayerPrefs.SetInt("msc", timesCompleteSession);

        if (MapRateUsButton != null)
        {
            MapRateUsButton.SetActive(PlayerPrefs.GetInt("lstgmwn") == 1);
        }
        if (timesCompleteSession < 10 || timesCompleteSession % 5 != 3 || PlayerPrefs.GetInt("urgm") == 1 || PlayerPrefs.GetInt("lstgmwn") == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        // Even on a qualifying session, the prompt stays hidden while a reward rate is offered and
        // AnalyticsHandler says the rate time has not passed.
        if (AnalyticsHandler.instance.ShowRewardRate() && !AnalyticsHandler.instance.RateTimePassed())
        {
            gameObject.SetActive(false);
            return;
        }
        IsShowingRateUs = true;
        MenuPanel menuP = GetComponent<MenuPanel>();
        menuP.Show();
    }

    void OnEnable()
    {
        // Records whether the offer was visible when the panel was enabled, and RateUsOnClick pays
        // only in that case.
        offerIsShowen = false;
        if (Offer != null)
        {
            Offer.SetActive(AnalyticsHandler.instance.ShowRewardRate());
            offerIsShowen = AnalyticsHandler.instance.ShowRewardRate();
        }

        if (RateUsB != null)
        {
            // Default text, replaced by the AnalyticsHandler phrase when that phrase is non-empty.
            RateUsB.text = "Game, it will help us alot";
            var phrase = AnalyticsHandler.instance.GetRatePhrase();
            if (!string.IsNullOrEmpty(phrase))
            {
                RateUsB.text = AnalyticsHandler.instance.GetRatePhrase();
            }
        }
    }

    public void RateUsOnClick()
    {
        // Set before opening the store, so StartOnce never shows the prompt again, whether or not the
        // player rates.
        PlayerPrefs.SetInt("urgm", 1);
        Debug.Log("STOREIDA: " + ProjectSelector.BundleId());
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + ProjectSelector.BundleId());

        if (offerIsShowen)
        {
            // Cleared before paying, so further clicks pay nothing until OnEnable runs again.
            offerIsShowen = false;
            int amount = PlayerPrefs.GetInt("cur");
            amount += 50;
            PlayerPrefs.SetInt("cur", amount);

            if (PanelController.instance.GameCurrencyPanel != null)
            {
                PanelController.instance.GameCurrencyPanel.UpdateAmount();
            }
            if (Common.instance != null)
            {
                Common.instance.RefreshCurrency();
            }
            if (Offer != null)
            {
                Offer.SetActive(AnalyticsHandler.instance.ShowRewardRate());
            }
        }
    }

}
