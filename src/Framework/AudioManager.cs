/*
 * Plays one looping background track and up to MaxSoundCount pooled sounds, and calls per-path
 * completion listeners, both C# Actions and Lua callbacks. A sound is keyed by its path: while a
 * player is playing that path, another request starts nothing and only adds its listener. OnTick
 * finds players that have stopped, returns them to the pool, then calls and removes the listeners
 * for their paths, so each listener fires once. When the pool is full, a request cannot play and
 * its path's listeners are called at once. Stopping a sound drops its listeners uncalled.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        // 最大音效数量
        private const Int32 MaxSoundCount = 10;

        private bool _isPause;
        private Single _bgmVolume;
        private Single _soundVolume;
        private Boolean _mute;

        // 背景音循环播放，所以就不放对象池中了
        private AudioPlayer _audioBGM;
        // 音效类
        private ObjectPool<AudioPlayer> _poolAudioSound;
        // 正在播放的音效
        private List<AudioPlayer> _listPlayingAudioSound;

        /// <summary>
        /// Listeners per sound path, called and removed when that path finishes or fails to start.
        /// </summary>
        private Dictionary<String, List<Action>> _mapPath2csListener;
        private Dictionary<String, List<LuaListener>> _mapPath2luaListener;
        /// <summary>
        /// Scratch lists reused by OnTick and InvokeSoundListener; each is emptied at the end of
        /// its use.
        /// </summary>
        private List<String> _listCompleteAudioPath;
        private List<Action> _listToRemoveCsListener;
        private List<LuaListener> _listToRemoveLuaListener;

        /// <summary>
        /// Sets default volumes of 0.5 for music and 1 for sounds, unmuted and unpaused, and
        /// registers OnTick with a frame interval of 1.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            GameObjectUtil.AddComponent(gameObject, typeof(AudioListener));

            _bgmVolume = 0.5f;
            _soundVolume = 1f;
            _mute = false;
            _isPause = false;

            _audioBGM = new AudioPlayer();
            _audioBGM.Retain(gameObject);
            _audioBGM.SetMute(_mute);
            _audioBGM.SetLoop(true);
            _audioBGM.SetVolume(_bgmVolume);

            _poolAudioSound = new ObjectPool<AudioPlayer>(MaxSoundCount);
            _listPlayingAudioSound = new List<AudioPlayer>(MaxSoundCount);

            _mapPath2csListener = new Dictionary<string, List<Action>>();
            _mapPath2luaListener = new Dictionary<string, List<LuaListener>>();
            _listCompleteAudioPath = new List<string>();
            _listToRemoveCsListener = new List<Action>();
            _listToRemoveLuaListener = new List<LuaListener>();

            ScheduleManager.instance.AddFrameListener(1, OnTick);
        }

       
        /// <summary>
        /// Walks backwards so RemoveAt keeps earlier indices valid. Listener maps are left
        /// untouched, so no completion listener runs for the sounds cleared here.
        /// </summary>
        public void Clear()
        {
            _audioBGM.Stop();

            for (int i = _listPlayingAudioSound.Count - 1; i >= 0; --i)
            {
                AudioPlayer audioSound = _listPlayingAudioSound[i];
                ReleaseAudioSound(audioSound);
                _listPlayingAudioSound.RemoveAt(i);
            }
        }

        public void SetIsPause(Boolean isPause)
        {
            if (_isPause != isPause)
            {
                _isPause = isPause;
                // AudioListener.pause halts all audio in the scene, not only the players made
                // here.
                AudioListener.pause = _isPause;
            }
        }

        public void SetBGMVolume(Single volume)
        {
            // Single.Epsilon is the smallest positive float, so any real change applies, while
            // setting 0.5 when 0.5 is held does nothing.
            if (Mathf.Abs(_bgmVolume - volume) > Single.Epsilon)
            {
                _bgmVolume = volume;
                _audioBGM.SetVolume(_bgmVolume);
            }
        }

        /// <summary>
        /// Updates only sounds already playing; sounds started later take _soundVolume in
        /// PlaySound(path, isLoop).
        /// </summary>
        public void SetSoundVolume(Single volume)
        {
            if (Mathf.Abs(_soundVolume - volume) > Single.Epsilon)
            {
                _soundVolume = volume;
                for (int i = 0; i < _listPlayingAudioSound.Count; i++)
                {
                    _listPlayingAudioSound[i].SetVolume(_soundVolume);
                }
            }
        }

        public void SetMute(Boolean mute)
        {
            if (_mute != mute)
            {
                _mute = mute;
                _audioBGM.SetMute(_mute);
                for (int i = 0; i < _listPlayingAudioSound.Count; i++)
                {
                    _listPlayingAudioSound[i].SetMute(_mute);
                }
            }
        }

        public void SetBGMEnalbe(Boolean enable)
        {
            _audioBGM.SetEnable(enable);
        }

        /// <summary>
        /// Only players already playing are changed; PlaySound does not apply this to sounds
        /// started later.
        /// </summary>
        public void SetSoundEnable(Boolean enable)
        {
            for (int i = 0; i < _listPlayingAudioSound.Count; i++)
            {
                _listPlayingAudioSound[i].SetEnable(enable);
            }
        }

        public void PlayBGM(String path)
        {
            _audioBGM.Play(path);
        }

        /// <summary>
        /// Does nothing unless path equals the track currently set on the background player.
        /// </summary>
        public void StopBGM(String path)
        {
            if (path.Equals(_audioBGM.GetAudioPath()))
            {
                _audioBGM.Stop();
            }
        }

        /// <summary>
        /// The callback is registered before playing, so if no player is free, InvokeSoundListener
        /// calls it at once, along with any other listener waiting on the same path. If the path is
        /// already playing, isLoop is ignored and the callback waits for that sound to end.
        /// </summary>
        public void PlaySound(String path, Action callback, Boolean isLoop = false)
        {
            List<Action> listAction;
            if (!_mapPath2csListener.TryGetValue(path, out listAction))
            {
                listAction = new List<Action>();
                _mapPath2csListener.Add(path, listAction);
            }
            listAction.Add(callback);
            if (!PlaySound(path, isLoop))
            {
                InvokeSoundListener(path);
            }
        }

        public void PlaySound(String path, LuaFunction callback, LuaTable callObject, Boolean isLoop = false)
        {
            List<LuaListener> listListener;
            if (!_mapPath2luaListener.TryGetValue(path, out listListener))
            {
                listListener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listListener);
            }
            listListener.Add(new LuaListener(callback, callObject));
            if (!PlaySound(path, isLoop))
            {
                InvokeSoundListener(path);
            }
        }

        /// <summary>
        /// Removes one listener for path, then stops the sound if no C# or Lua listener remains;
        /// nothing happens when the path has no C# listener entry.
        /// </summary>
        public void StopSound(String path, Action callback)
        {
            List<Action> listAction;

            if (_mapPath2csListener.TryGetValue(path, out listAction))
            {
                listAction.Remove(callback);
                CheckStopSound(path);
            }

        }
        public void StopSound(String path, LuaFunction callback, LuaTable callObject)
        {
            List<LuaListener> listListener;
            if (_mapPath2luaListener.TryGetValue(path, out listListener))
            {
                for (int i = 0; i < listListener.Count; i++)
                {
                    LuaListener listItem = listListener[i];
                    if (listItem.Equals(callback, callObject))
                    {
                        listListener.RemoveAt(i);
                        break;
                    }
                }
                CheckStopSound(path);
            }
        }

        /// <summary>
        /// Returns true when the path is already playing, which neither restarts it nor changes its
        /// loop flag, or when a pooled player starts it. Returns false only when the pool is at its
        /// limit.
        /// </summary>
        public Boolean PlaySound(String path, Boolean isLoop = false)
        {
            if (ContainsSound(path))
            {
                return true;
            }

            if (!_poolAudioSound.IsUpToMax())
            {
                AudioPlayer audioSound = _poolAudioSound.Retain(gameObject);
                audioSound.SetMute(_mute);
                audioSound.SetVolume(_soundVolume);
                audioSound.SetLoop(isLoop);
                audioSound.Play(path);
                _listPlayingAudioSound.Add(audioSound);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops every listener for path without calling it, then stops the first playing player
        /// with that path. The player stays in the playing list until OnTick sees it stopped and
        /// releases it, and by then nothing is left to call.
        /// </summary>
        public void StopSound(string path)
        {
            for (int i = 0; i < _listPlayingAudioSound.Count; i++)
            {
                AudioPlayer audioSound = _listPlayingAudioSound[i];
                if (audioSound.IsPlaying() && audioSound.GetAudioPath().Equals(path))
                {
                    _mapPath2csListener.Remove(path);
                    _mapPath2luaListener.Remove(path);
                    audioSound.Stop();
                    break;
                }
            }
        }


        /// <summary>
        /// Paths of finished players are gathered first, and their listeners run only after the
        /// loop, so a listener that plays a sound changes the playing list only after it has been
        /// walked.
        /// </summary>
        private void OnTick(Single deltaTime)
        {
            // 检测是否有音效播放完成
            for (int i = _listPlayingAudioSound.Count - 1; i >= 0; --i)
            {
                // Walking backwards lets RemoveAt run inside the loop without skipping the next
                // player.
                AudioPlayer audioSound = _listPlayingAudioSound[i];
                if (!audioSound.IsPlaying())
                {
                    string path = audioSound.GetAudioPath();
                    if (path != null)
                    {
                        _listCompleteAudioPath.Add(path);
                    }
                    ReleaseAudioSound(audioSound);
                    _listPlayingAudioSound.RemoveAt(i);
                }
            }
            for (int i = 0, length = _listCompleteAudioPath.Count; i < length; i++)
            {
                InvokeSoundListener(_listCompleteAudioPath[i]);
            }
            _listCompleteAudioPath.Clear();
        }

        /// <summary>
        /// Stops the player only if it holds a path, then returns it to the pool for reuse.
        /// </summary>
        private void ReleaseAudioSound(AudioPlayer audioSound)
        {
            string path = audioSound.GetAudioPath();
            if (path != null)
            {
                audioSound.Stop();
            }
            _poolAudioSound.Release(audioSound);
        }

        /// <summary>
        /// Calls each C# listener for path and then each Lua one, last added first, and records
        /// each one called. Afterwards only the recorded entries are removed, so a listener added
        /// by one of these callbacks stays for the next completion. For example, if A's callback
        /// plays the same path with listener B, A is removed and B remains.
        /// </summary>
        private void InvokeSoundListener(string path)
        {
            List<Action> listAction;
            if (_mapPath2csListener.TryGetValue(path, out listAction))
            {
                for (int i = listAction.Count - 1; i >= 0; --i)
                {
                    Action action = listAction[i];
                    action();
                    _listToRemoveCsListener.Add(action);
                }
            }
            List<LuaListener> listListener;
            if (_mapPath2luaListener.TryGetValue(path, out listListener))
            {
                for (int i = listListener.Count - 1; i >= 0; --i)
                {
                    LuaListener listItem = listListener[i];
                    listItem.Invoke();
                    _listToRemoveLuaListener.Add(listItem);
                }
            }
            if (_mapPath2csListener.TryGetValue(path, out listAction))
            {
                for (int i = _listToRemoveCsListener.Count - 1; i >= 0; --i)
                {
                    listAction.Remove(_listToRemoveCsListener[i]);
                }
            }
            _listToRemoveCsListener.Clear();
            if (_mapPath2luaListener.TryGetValue(path, out listListener))
            {
                for (int i = _listToRemoveLuaListener.Count - 1; i >= 0; --i)
                {
                    listListener.Remove(_listToRemoveLuaListener[i]);
                }
            }
            _listToRemoveLuaListener.Clear();
        }

        /// <summary>
        /// When the C# and Lua lists for path are both empty or absent, the sound is stopped
        /// through StopSound(path), which also drops both map entries.
        /// </summary>
        private void CheckStopSound(String path)
        {
            var listenerCount = 0;
            List<Action> listAction;
            if (_mapPath2csListener.TryGetValue(path, out listAction))
            {
                listenerCount += listAction.Count;
            }
            List<LuaListener> listListener;
            if (_mapPath2luaListener.TryGetValue(path, out listListener))
            {
                listenerCount += listListener.Count;
            }
            if (listenerCount <= 0)
            {
                StopSound(path);
            }
        }

        /// <summary>
        /// Only players still playing count, so a finished player not yet released by OnTick does
        /// not block a new one for the same path.
        /// </summary>
        private Boolean ContainsSound(String path)
        {
            for (int i = _listPlayingAudioSound.Count - 1; i >= 0; --i)
            {
                AudioPlayer audioSound = _listPlayingAudioSound[i];
                if (audioSound.IsPlaying() && audioSound.GetAudioPath().Equals(path))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
