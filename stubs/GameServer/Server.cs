// Plain stand-in for the game's server, in-process behind the library's connection: it logs the
// player in with the name and sector the host gives, records each request the game state sends, and
// moves or disconnects the player when the host asks, as the real server's messages would.
using System.Collections.Generic;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.IO;

namespace GameServer
{
    public class Request
    {
        public string action;
        public object[] values;
    }

    public class Server : IConnection
    {
        private readonly string _playerName;
        private readonly ClientSector _start;
        private readonly ClientStarPort _startPort;
        private GameState _state;

        public Server(string playerName, ClientSector start, ClientStarPort startPort = null)
        {
            _playerName = playerName;
            _start = start;
            _startPort = startPort;
        }

        public readonly List<Request> requests = new List<Request>();

        public void Open(GameState state)
        {
            _state = state;
            state.OnLogin(new ClientPlayer(_playerName), _start, _startPort);
        }

        public void Send(string action, params object[] values)
        {
            requests.Add(new Request { action = action, values = values });
        }

        public void MoveTo(ClientSector sector, ClientStarPort starPort = null)
        {
            _state.OnLocation(sector, starPort);
        }

        public void Disconnect(string reason)
        {
            _state.OnDisconnect(reason);
        }
    }
}
