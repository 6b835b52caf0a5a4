using TheInfiniteBlack.Library.Client;

namespace TheInfiniteBlack.Library.IO
{
  /// <summary>
  /// The link to the game server. Open hands it the game state that its messages are delivered to;
  /// Send carries one request, named by its action, with the values it acts on.
  /// </summary>
  public interface IConnection
  {
    void Open(GameState state);
    void Send(string action, params object[] values);
  }
}
