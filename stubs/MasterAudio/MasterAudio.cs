// Plain stand-in for the DarkTonic MasterAudio middleware: no sound is played. It keeps the buses,
// playlists, volume and mute state that a scene gives it and that the game sets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    [Serializable]
    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
    }

    public class MasterAudio : MonoBehaviour
    {
        [Serializable]
        public class Playlist
        {
            public string playlistName;
        }

        private static MasterAudio _instance;
        public List<GroupBus> groupBuses = new List<GroupBus>();
        public List<Playlist> musicPlaylists = new List<Playlist>();
        private float _playlistMasterVolume = 1f;
        private bool _playlistsMuted;
        private bool _started;

        public static bool SoundsReady { get { return _instance && _instance._started; } }
        public static PlaylistController OnlyPlaylistController { get { return PlaylistController.Instance; } }
        /// <summary>
        /// The setter only stores the value here; MasterAudio also applies a new master volume to
        /// the playing playlist controllers.
        /// </summary>
        public static float PlaylistMasterVolume { get { return _instance._playlistMasterVolume; } set { _instance._playlistMasterVolume = value; } }
        public static bool PlaylistsMuted { get { return _instance._playlistsMuted; } }

        public static GroupBus GrabBusByName(string busName) { return _instance.groupBuses.FirstOrDefault(b => b.busName == busName); }

        public static Playlist GrabPlaylist(string playlistName, bool logErrorIfNotFound)
        {
            var playlist = _instance.musicPlaylists.FirstOrDefault(p => p.playlistName == playlistName);
            if (playlist == null && logErrorIfNotFound) Debug.Log("MasterAudio: no playlist named " + playlistName);
            return playlist;
        }

        public static void MuteAllPlaylists() { _instance._playlistsMuted = true; }
        public static void UnmuteAllPlaylists() { _instance._playlistsMuted = false; }
        public static void StartPlaylist(string playlistName) { OnlyPlaylistController.StartPlaylist(playlistName); }
        public static void StopAllPlaylists() { OnlyPlaylistController.PlaylistState = PlaylistController.PlaylistStates.Stopped; }

        private void Awake() { _instance = this; }
        private void Start() { _started = true; }
    }

    public class PlaylistController : MonoBehaviour
    {
        public enum PlaylistStates
        {
            NotInScene,
            Stopped,
            Playing
        }

        internal static PlaylistController Instance;
        public string startPlaylistName;
        private bool _ready;

        public bool ControllerIsReady { get { return _ready; } }
        public MasterAudio.Playlist CurrentPlaylist { get; private set; }
        public PlaylistStates PlaylistState { get; internal set; } = PlaylistStates.Stopped;

        public void StartPlaylist(string playlistName)
        {
            CurrentPlaylist = MasterAudio.GrabPlaylist(playlistName, true);
            PlaylistState = CurrentPlaylist == null ? PlaylistStates.Stopped : PlaylistStates.Playing;
        }

        private void Awake() { Instance = this; }
        private void Start()
        {
            _ready = true;
            if (!string.IsNullOrEmpty(startPlaylistName)) StartPlaylist(startPlaylistName);
        }
    }
}
