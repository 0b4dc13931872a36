/*
 * Shows the calling order: Init before ShowFullScreen, with a handler subscribed to
 * FullScreenAd.OnCTAClicked.
 */
using UnityEngine;


public class CrossPromoExample : MonoBehaviour
{
    void Start()
    {
        CrossPromo.CrossPromoManager.Init("com.xxxx.xxxx", CrossPromo.CrossPromoManager.SupportedPlatform.ios);
        CrossPromo.CrossPromoManager.ShowFullScreen();
        CrossPromo.FullScreenAd.OnCTAClicked += () =>
        {
            Debug.Log("CTA Clicked");
        };
    }
}
