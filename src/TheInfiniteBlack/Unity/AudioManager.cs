/*
 * Drives game music and UI and combat sound levels from the account's settings through
 * MasterAudio. The Start coroutine waits until sounds and the playlist controller are ready, grabs
 * the "ui" and "sfx" buses and both named playlists, and throws if either playlist is missing. It
 * then records the startup playlist, subscribes to settings updates and sets _hasStarted. From
 * then on, Update copies the settings volumes into the buses and the playlist master volume every
 * frame. It also picks a playlist from the sector class of the player's location, delaying the
 * switch to aggressive music by hostileTerritoryDelay seconds. The read-only properties only serve
 * inspector debugging and return defaults outside play mode or before audio is ready.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using TheInfiniteBlack.Library;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

namespace TheInfiniteBlack.Unity
{
  [AdvancedInspector]
  public class AudioManager : MonoBehaviour, IDataChanged
  {
    [Inspect(0), UsedImplicitly] public AudioMixer mixer;
    
    [Inspect(1), UsedImplicitly] public string passivePlaylistName;
    [Inspect(2), UsedImplicitly] public string agressivePlaylistName;
    /// <summary>
    /// Seconds between entering a neutral or hostile sector from friendly turf and switching to the
    /// aggressive playlist; with 10, entering at Time.time 100 switches music at 110.
    /// </summary>
    [Inspect(3), UsedImplicitly] public float hostileTerritoryDelay;

    private float _settingsUiVolume;
    private float _settingsMusicVolume;
    private float _settingsSfxVolume;

    private GroupBus _uiBus;
    private GroupBus _sfxBus;

    private MasterAudio.Playlist _mPassivePlaylist;
    private MasterAudio.Playlist _mAgressivePlaylist;
    private MasterAudio.Playlist _mStartupPlaylist;
    private MasterAudio.Playlist _mCurrentPlaylist;

    private bool _hasStarted;
    private float _changePlaylistAtTime;
    /// <summary>
    /// Starts true, and OnEnable sets _changePlaylistAtTime to the current time, so a player whose
    /// first known location is neutral or hostile gets aggressive music immediately, without the
    /// delay.
    /// </summary>
    private bool _inHostileTerritory = true;

    #region Inspector Members

    public event GenericEventHandler OnDataChanged;

    [Inspect(0), UsedImplicitly, GroupAttribute("Debug Info", Priority = 10), ReadOnly]
    public string currentPlaylistName
    {
      // SoundsReady is tested before ControllerIsReady because _mPlaylistController returns null
      // until sounds are ready, and the short-circuit keeps it from being dereferenced.
      get { return Application.isPlaying && MasterAudio.SoundsReady && _mPlaylistController.ControllerIsReady ? _mCurrentPlaylist.playlistName : string.Empty; }
    }

    [Inspect(1), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public float settingsUiVolume { get { return _settingsUiVolume; } }

    [Inspect(2), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public float settingsSfxVolume { get { return _settingsSfxVolume; } }

    [Inspect(3), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public float settingsMusicVolume { get { return _settingsMusicVolume; } }

    [Inspect(4), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public float maUiVolume
    {
      get { return Application.isPlaying && MasterAudio.SoundsReady && _uiBus != null
        ? _uiBus.volume
        : 0f;
      }
    }

    [Inspect(5), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public float maSfxVolume
    {
      get { return Application.isPlaying && MasterAudio.SoundsReady && _sfxBus != null
        ? _sfxBus.volume
        : 0f;
      }
    }

    [Inspect(6), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public float maMusicVolume
    {
      get { return Application.isPlaying && MasterAudio.SoundsReady && _mPlaylistController.ControllerIsReady
        ? _mMusicVolume
        : 0f;
      }
    }

    [Inspect(7), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public bool isPlaylistMuted
    {
      get { return Application.isPlaying && MasterAudio.SoundsReady && _mPlaylistController.ControllerIsReady
        ? MasterAudio.PlaylistsMuted
        : false;
      }
    }

    [Inspect(8), UsedImplicitly, GroupAttribute("Debug Info"), ReadOnly]
    public bool inHostileTerritory { get { return _inHostileTerritory; } }
  #endregion

    #region Public Utility Accessors

    /// <summary>
    /// Returns null until MasterAudio reports sounds ready, so every caller checks SoundsReady
    /// first.
    /// </summary>
    private PlaylistController _mPlaylistController { get { return MasterAudio.SoundsReady ? MasterAudio.OnlyPlaylistController : null; } }
    /// <summary>
    /// Reads and writes MasterAudio's playlist master volume; reads give 0 and writes are dropped
    /// outside play mode or before sounds are ready.
    /// </summary>
    private float _mMusicVolume
    {
      get { return Application.isPlaying && MasterAudio.SoundsReady 
        ? MasterAudio.PlaylistMasterVolume
        : 0f;
      }
      set
      {
        if (Application.isPlaying && MasterAudio.SoundsReady)
        {
          MasterAudio.PlaylistMasterVolume = value;
        }
      }
    }
  #endregion

    #region Unity Functions

    private IEnumerator Start()
    {
      _hasStarted = false;
      // Polls once per frame; SoundsReady is checked first so the controller property is non-null
      // when ControllerIsReady is read.
      while (!MasterAudio.SoundsReady || !_mPlaylistController.ControllerIsReady) { yield return 1; }

      _uiBus = MasterAudio.GrabBusByName("ui");
      _sfxBus = MasterAudio.GrabBusByName("sfx");

      _mPassivePlaylist = MasterAudio.GrabPlaylist(passivePlaylistName, true);
      if (_mPassivePlaylist == null) { throw new NullReferenceException("passive playlist was not found in the scene"); }

      _mAgressivePlaylist = MasterAudio.GrabPlaylist(agressivePlaylistName, true);
      if (_mAgressivePlaylist == null) { throw new NullReferenceException("agressive playlist was not found in the scene"); }

      // A playlist already running on the controller becomes the startup playlist, which
      // TryGetIntendedPlaylist falls back to while no game location is known.
      _mStartupPlaylist = _mPlaylistController.CurrentPlaylist;
      if (_mStartupPlaylist == null)
      {
        _mStartupPlaylist = _mPassivePlaylist;
      }
      _mCurrentPlaylist = _mStartupPlaylist;

      UpdateMixerLevels();
      UpdateMusicPlaylist(true);

      // Removing before adding keeps exactly one subscription if the handler was already attached.
      TibProxy.accountManager.onSettingsUpdatedEvent -= AccountManager_onSettingsUpdatedEvent;
      TibProxy.accountManager.onSettingsUpdatedEvent += AccountManager_onSettingsUpdatedEvent;

      _hasStarted = true;
    }

    /// <summary>
    /// Copies music, UI and combat sound levels from the account settings every frame, and writes a
    /// bus or the playlist volume only when it differs by more than Mathf.Approximately allows.
    /// </summary>
    private void UpdateMixerLevels()
    {
      _settingsMusicVolume = TibProxy.accountManager.accountManager.System.Music;
      _settingsUiVolume = TibProxy.accountManager.accountManager.System.UiSound;
      _settingsSfxVolume = TibProxy.accountManager.accountManager.System.CombatSound;

      var changed = false; 
      if (!Mathf.Approximately(_settingsUiVolume, _uiBus.volume))
      {
        _uiBus.volume = _settingsUiVolume;
        changed = true;
      }

      if (!Mathf.Approximately(_settingsSfxVolume, _sfxBus.volume))
      {
        _sfxBus.volume = _settingsSfxVolume;
        changed = true;
      }

      if (!Mathf.Approximately(_settingsMusicVolume, _mMusicVolume))
      {
        _mMusicVolume = _settingsMusicVolume;
        // A zero or negative music setting mutes all playlists and clamps the master volume to 0.
        // A positive setting unmutes, and restarts the current playlist if the controller is
        // stopped, as StopPlaylist leaves it.
        if (_mMusicVolume <= 0f)
        {
          MasterAudio.MuteAllPlaylists();
          _mMusicVolume = 0f;
        }
        else
        {
          if (MasterAudio.PlaylistsMuted)
          {
            MasterAudio.UnmuteAllPlaylists();
          }
          if (_mPlaylistController.PlaylistState == PlaylistController.PlaylistStates.Stopped)
          {
            MasterAudio.StartPlaylist(_mCurrentPlaylist.playlistName);
          }
        }
        changed = true;
      }
    }

    /// <summary>
    /// With stopMutedPlaylists set, as in Start and on settings updates, muted playlists are
    /// stopped instead of switched. Otherwise the intended playlist starts only when it differs and
    /// music is not muted. _mCurrentPlaylist is updated in every case, so a later unmute in
    /// UpdateMixerLevels starts the intended playlist.
    /// </summary>
    private void UpdateMusicPlaylist(bool stopMutedPlaylists = false)
    {
      MasterAudio.Playlist playlist;
      if (!TryGetIntendedPlaylist(out playlist))
      {
        return;
      }

      if(stopMutedPlaylists && MasterAudio.PlaylistsMuted)
      {
        StopPlaylist();
      }
      else if (_mCurrentPlaylist != playlist && !MasterAudio.PlaylistsMuted)
      {
        _mPlaylistController.StartPlaylist(playlist.playlistName);
      }
      _mCurrentPlaylist = playlist;
    }

    private bool TryGetIntendedPlaylist(out MasterAudio.Playlist playlist)
    {
      playlist = null;

      // With no game state or location yet, the startup playlist is the intended one.
      if (TibProxy.gameState == null || TibProxy.gameState.MyLoc == null) { playlist = _mStartupPlaylist; return true; }

      switch (TibProxy.gameState.MyLoc.Class)
      {
        case SectorClass.FriendlyTurf:
          _inHostileTerritory = false;
          playlist = _mPassivePlaylist;
          return true;

        case SectorClass.Neutral:
        case SectorClass.Hostile:
          // While muted, the delay is skipped and the aggressive playlist is chosen at once, so
          // unmuting in hostile space starts aggressive music immediately.
          if (MasterAudio.PlaylistsMuted)
          {
            _inHostileTerritory = true;
            _changePlaylistAtTime = Time.time;
            playlist = _mAgressivePlaylist;
            return true;
          }
          // The delay starts only on the transition out of friendly turf; staying in neutral or
          // hostile sectors keeps the first deadline instead of pushing it back.
          if (_inHostileTerritory == false)
          {
            _inHostileTerritory = true;
            _changePlaylistAtTime = Time.time + hostileTerritoryDelay;
          }

          if (_changePlaylistAtTime <= Time.time)
          {
            playlist = _mAgressivePlaylist;
          }
          else
          {
            playlist = _mPassivePlaylist;
          }

          return true;

        // Any other sector class returns false, and UpdateMusicPlaylist then leaves the current
        // playlist untouched.
        default:
          return false;
      }
    }

    /// <summary>
    /// Acts only while muted and leaves playlists stopped, unmuted and at zero volume. A later
    /// positive music setting then makes UpdateMixerLevels start the current playlist because the
    /// controller state is Stopped.
    /// </summary>
    private void StopPlaylist()
    {
      if (!MasterAudio.PlaylistsMuted) { return; }
      _mMusicVolume = 0f;
      MasterAudio.UnmuteAllPlaylists();
      MasterAudio.StopAllPlaylists();
    }

    private void AccountManager_onSettingsUpdatedEvent(object sender, SettingsUpdatedEventEventArgs e)
    {
      UpdateMusicPlaylist(true);
    }

    private void OnEnable()
    {
      // Re-enabling resets the territory state so a player in hostile space hears aggressive music
      // at once. The subscription is skipped before Start has finished, since Start subscribes
      // itself.
      _inHostileTerritory = true;
      _changePlaylistAtTime = Time.time;
      if (!_hasStarted) { return; }

      TibProxy.accountManager.onSettingsUpdatedEvent -= AccountManager_onSettingsUpdatedEvent;
      TibProxy.accountManager.onSettingsUpdatedEvent += AccountManager_onSettingsUpdatedEvent;
    }

    private void OnDisable()
    {
      TibProxy.accountManager.onSettingsUpdatedEvent -= AccountManager_onSettingsUpdatedEvent;
    }
    
    private void Update()
    {
      // Nothing runs until Start has grabbed the buses and playlists that UpdateMixerLevels and
      // UpdateMusicPlaylist dereference.
      if (!_hasStarted) { return; }

      UpdateMixerLevels();
      UpdateMusicPlaylist();
    }
  #endregion

    #region Inspector Only Functions

    public void DataChanged()
    {
    }

    private void FireDataChanged()
    {
      if (Application.isEditor && OnDataChanged != null) { OnDataChanged(); }
    }
  #endregion
  }
}
