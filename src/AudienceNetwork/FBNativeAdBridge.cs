/*
 * Declares native ad callback delegates, including one that reports validation as a bool; internal
 * forms also carry an integer id.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBNativeAdBridgeCallback();
  public delegate void FBNativeAdBridgeErrorCallback(string error);
  public delegate void FBNativeAdHandlerValidationCallback(bool success);

  internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
  internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
