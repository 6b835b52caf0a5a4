/*
 * Account settings: each AccountManager holds one SystemSettings, and all three of its volumes
 * start at 1, full.
 */
namespace TheInfiniteBlack.Library.Client
{
  public class AccountManager
  {
    public AccountManager()
    {
      System = new SystemSettings();
    }

    public SystemSettings System { get; private set; }
  }

  /// <summary>
  /// Volumes from 0 (off) to 1 (full).
  /// </summary>
  public class SystemSettings
  {
    public float Music = 1f;
    public float UiSound = 1f;
    public float CombatSound = 1f;
  }
}
