/*
 * Three kinds of sector: friendly turf, neutral or hostile.
 */
namespace TheInfiniteBlack.Library
{
  public enum SectorClass
  {
    FriendlyTurf,
    Neutral,
    Hostile
  }
}
