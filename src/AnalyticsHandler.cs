using UnityEngine;

/// <summary>
/// The analytics service's remote values for the rate-us prompt, set here in the inspector.
/// </summary>
public class AnalyticsHandler : MonoBehaviour
{
    public static AnalyticsHandler instance;
    public bool RewardRate;
    /// <summary>
    /// Seconds of play before the reward variant of the prompt may show.
    /// </summary>
    public float RateDelay;
    public string RatePhrase;

    void Awake()
    {
        instance = this;
    }

    public bool ShowRewardRate()
    {
        return RewardRate;
    }

    public bool RateTimePassed()
    {
        return Time.time >= RateDelay;
    }

    public string GetRatePhrase()
    {
        return RatePhrase;
    }
}
