/*
 * Scene singleton that links the scene to the game. Awake installs ClientLog as the library logger
 * and creates a fresh account manager. Connect builds a GameState, relays its location and
 * disconnect events through this object's events, and then opens the connection.
 */
using System;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Client.Events;
using TheInfiniteBlack.Library.IO;
using TheInfiniteBlack.Unity.UI;

namespace TheInfiniteBlack.Unity
{
  /// <summary>
  /// The scene's way to the game: the game state once connected, the account, and the game's events.
  /// </summary>
  public class TibProxy : PreInstantiatedSingleton<TibProxy>
  {
    public bool isInDebugMode;

    public static GameState gameState { get; private set; }
    public static TibAccountManager accountManager { get; private set; }

    public event EventHandler<LocationChangedEventArgs> onLocationChangedEvent;
    public event EventHandler<DisconnectEventArgs> onDisconnectEvent;

    public void Connect(IConnection connection)
    {
      var state = new GameState(connection);
      // Each relay checks for subscribers when the event fires, so handlers added after Connect
      // are still called.
      state.onLocationChanged += (sender, e) => { if (onLocationChangedEvent != null) { onLocationChangedEvent(sender, e); } };
      state.onDisconnect += (sender, e) => { if (onDisconnectEvent != null) { onDisconnectEvent(sender, e); } };
      // Assigned before Open, so any event raised while the connection opens already finds the new
      // state in gameState.
      gameState = state;
      connection.Open(state);
    }

    public void Show(PopupWindowEventArgs e)
    {
      DialogManager.ShowDialog<PopupWindow>(new object[] { e.Message });
    }

    protected override void Awake()
    {
      base.Awake();
      Library.Log.Logger = ClientLog.Instance;
      // The property is static, so it is cleared here; otherwise a state left from an earlier
      // instance would stay visible.
      gameState = null;
      accountManager = new TibAccountManager(new AccountManager());
    }
  }
}
