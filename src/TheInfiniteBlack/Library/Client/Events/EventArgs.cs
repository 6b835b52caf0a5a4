/*
 * Event data carried with a GameState: a new location, a disconnect's reason, or a popup's message
 * and whether it is an error. Each value is set once, in the constructor, and cannot change
 * afterwards.
 */
using System;

namespace TheInfiniteBlack.Library.Client.Events
{
  public class LocationChangedEventArgs : EventArgs
  {
    public LocationChangedEventArgs(GameState state, ClientSector location)
    {
      State = state;
      Location = location;
    }

    public GameState State { get; private set; }
    public ClientSector Location { get; private set; }
  }

  public class DisconnectEventArgs : EventArgs
  {
    public DisconnectEventArgs(GameState state, string reason)
    {
      State = state;
      Reason = reason;
    }

    public GameState State { get; private set; }
    public string Reason { get; private set; }
  }

  public class PopupWindowEventArgs : EventArgs
  {
    public PopupWindowEventArgs(GameState state, string message, bool isError)
    {
      State = state;
      Message = message;
      IsError = isError;
    }

    public GameState State { get; private set; }
    public string Message { get; private set; }
    public bool IsError { get; private set; }
  }
}
