/*
 * Declares callback delegates for ad views (public ones take nothing or an error string, internal
 * ones add an integer id) and three banner sizes.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBAdViewBridgeCallback();
  public delegate void FBAdViewBridgeErrorCallback(string error);

  internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
  internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);

  public enum AdSize
  {
    BANNER_HEIGHT_50 = 0,
    BANNER_HEIGHT_90,
    RECTANGLE_HEIGHT_250
  }
}
