// Stand-in for the studio's ad/CMS SDK: each call is logged, no ads are served.
using UnityEngine;

public class ZenvirixCMS
{
    static ZenvirixCMS instance;

    public static ZenvirixCMS Instance => instance ?? (instance = new ZenvirixCMS());

    public bool IsBannerAvailable(int id)
    {
        Debug.Log("[cms] IsBannerAvailable " + id);
        return false;
    }

    public void ShowInterstitial(int id) => Debug.Log("[cms] ShowInterstitial " + id);
    public void CMSLoadingStarted() => Debug.Log("[cms] CMSLoadingStarted");
    public void CMSLoadingHidden() => Debug.Log("[cms] CMSLoadingHidden");
}
