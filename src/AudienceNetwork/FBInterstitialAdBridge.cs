/*
 * Declares interstitial ad callback delegates: public forms take nothing or an error string, and
 * internal forms also carry an integer id.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBInterstitialAdBridgeCallback();
  public delegate void FBInterstitialAdBridgeErrorCallback(string error);

  internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
  internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
