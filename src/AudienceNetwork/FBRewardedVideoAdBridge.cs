/*
 * Declares rewarded video callback delegates: public forms take nothing or an error string, and
 * internal forms add an integer id.
 */
using UnityEngine;

namespace AudienceNetwork
{
  public delegate void FBRewardedVideoAdBridgeCallback();
  public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

  internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);
  internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);
}
