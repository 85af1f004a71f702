// Stand-in of the ConsoliAds ad service, which is not rebuilt: it prints what it is asked,
// remembers the consent it was initialised with, and shows no ad.
using System;

public class ConsoliAds
{
    public static ConsoliAds Instance = new ConsoliAds();

    /// <summary>Null until initialised.</summary>
    public bool? userConsent;

    public void initialize(bool userConsent)
    {
        this.userConsent = userConsent;
        Console.WriteLine($"ConsoliAds.initialize({userConsent})");
    }

    public void ShowInterstitial(int sceneIndex) => Console.WriteLine($"ConsoliAds.ShowInterstitial({sceneIndex}): no ad shown");
}
