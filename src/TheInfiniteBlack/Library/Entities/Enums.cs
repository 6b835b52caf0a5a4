/*
 * Which universe a place is in, and ship classes, stored in a signed byte.
 */
namespace TheInfiniteBlack.Library.Entities
{
  public enum Universe
  {
    Normal,
    Rift
  }

  public enum ShipClass : sbyte
  {
    Shuttle,
    Corvette,
    Frigate,
    Destroyer,
    Cruiser
  }
}
