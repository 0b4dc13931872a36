/*
 * Starts the cross-promo flow unless AdManager.ads_disabled is set. In that case it deactivates
 * the manager's GameObject instead, which needs instance to be already set.
 */
using UnityEngine;

public class CrossPromoInit : MonoBehaviour {

    // Use this for initialization
    void Start () {
        if (!AdManager.ads_disabled)
        {

            CrossPromo.CrossPromoManager.Init("com.example.loopmania", CrossPromo.CrossPromoManager.SupportedPlatform.android);
            CrossPromo.CrossPromoManager.ShowFullScreen();
        }
        else
            CrossPromo.CrossPromoManager.instance.gameObject.SetActive(false);


	}
}
