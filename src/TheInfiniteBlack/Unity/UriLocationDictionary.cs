/*
 * Closed string-to-string UDictionary marked Serializable, the type of
 * WebFileManager.definedUriLocations.
 */
using System;
using AdvancedInspector;

namespace TheInfiniteBlack.Unity
{
  [Serializable]
  public class UriLocationDictionary : UDictionary<string, string>
  {
  }
}
