/*
 * Wraps AccountManager so that volume changes go through one method. That method writes all three
 * system volumes and then raises onSettingsUpdatedEvent.
 */
using System;
using TheInfiniteBlack.Library.Client;

namespace TheInfiniteBlack.Unity
{
  public class SettingsUpdatedEventEventArgs : EventArgs
  {
  }

  /// <summary>
  /// Owns the account; settings changed through it raise onSettingsUpdatedEvent.
  /// </summary>
  public class TibAccountManager
  {
    public TibAccountManager(AccountManager manager)
    {
      accountManager = manager;
    }

    public event EventHandler<SettingsUpdatedEventEventArgs> onSettingsUpdatedEvent;

    public AccountManager accountManager { get; private set; }

    public void UpdateSystemSettings(float music, float uiSound, float combatSound)
    {
      accountManager.System.Music = music;
      accountManager.System.UiSound = uiSound;
      accountManager.System.CombatSound = combatSound;
      // The event fires only after all three values are written, so handlers read the new
      // settings. With no subscriber, nothing is raised.
      if (onSettingsUpdatedEvent != null) { onSettingsUpdatedEvent(this, new SettingsUpdatedEventEventArgs()); }
    }
  }
}
