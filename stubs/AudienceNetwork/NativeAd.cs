// Stand-in for the ad network's native ad. No ad network is reachable: LoadAd reports "no fill",
// unless the host or a test has handed over an ad in Served, which is then delivered a frame later.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public sealed class NativeAd : IDisposable
    {
        /// <summary>The ad that the next loads deliver; null for no fill.</summary>
        public static NativeAd Served;

        readonly string placementId;
        MonoBehaviour host;

        public string Title, CallToAction, AdChoicesLinkURL, IconImageURL, CoverImageURL, AdChoicesImageURL;
        public Sprite IconImage { get; private set; }
        public Sprite CoverImage { get; private set; }
        public Sprite AdChoicesImage { get; private set; }

        public FBNativeAdBridgeCallback NativeAdDidLoad, NativeAdWillLogImpression, NativeAdDidClick;
        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError;

        public NativeAd(string placementId)
        {
            this.placementId = placementId;
        }

        public static implicit operator bool(NativeAd ad) => ad != null;

        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
        {
            host = gameObject.GetComponent<MonoBehaviour>();
            foreach (Button button in clickableButtons)
                button.onClick.AddListener(() => NativeAdDidClick?.Invoke());
        }

        public void LoadAd()
        {
            Debug.Log("[ads] LoadAd " + placementId);
            host.StartCoroutine(Deliver(Served));
        }

        IEnumerator Deliver(NativeAd ad)
        {
            yield return null;
            if (ad == null)
            {
                NativeAdDidFailWithError?.Invoke("no fill");
                yield break;
            }
            Title = ad.Title;
            CallToAction = ad.CallToAction;
            AdChoicesLinkURL = ad.AdChoicesLinkURL;
            IconImageURL = ad.IconImageURL;
            CoverImageURL = ad.CoverImageURL;
            AdChoicesImageURL = ad.AdChoicesImageURL;
            NativeAdDidLoad?.Invoke();
            // The SDK raises this when the ad is seen on screen; here it follows the load at once.
            NativeAdWillLogImpression?.Invoke();
        }

        /// <summary>
        /// The SDK downloads the image at the URL; here each of these three loaders makes a blank
        /// sprite named after the URL, a frame later.
        /// </summary>
        public IEnumerator LoadIconImage(string url) { yield return null; IconImage = new Sprite { name = url }; }
        public IEnumerator LoadCoverImage(string url) { yield return null; CoverImage = new Sprite { name = url }; }
        public IEnumerator LoadAdChoicesImage(string url) { yield return null; AdChoicesImage = new Sprite { name = url }; }

        public void Dispose() => Debug.Log("[ads] disposed " + placementId);
    }
}
