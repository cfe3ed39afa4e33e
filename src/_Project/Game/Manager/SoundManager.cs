/*
 * Plays looping background music on one AudioSource attached to the manager itself, and plays
 * effect clips from per-clip pools of AudioSource objects, with separate on/off flags for music
 * and effects. Initialize sets the pool root to this object and builds a pool for every entry in
 * the data manager's sound table. A clip missing from that table gets a pool of size one on first
 * use. Play takes a source from a pool, waits out the clip's length in a coroutine, then returns
 * the source to the pool it came from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Library.Collections;

public class SoundManager : Singleton<SoundManager>
{
    public Transform _root;

    private AudioSource _bgmSource;

    private SoundPool _soundPool = new SoundPool();

    public float _minDistnace = 10.0f;
    public float _maxDistance = 30.0f;

    /// <summary>
    /// Stored by PlayBGM once the LEAK check passes, even while music is off, so SetBGM(true) can
    /// restart the last requested track.
    /// </summary>
    string _bgmName = string.Empty;
    float _volume = 1.0f;
    bool _bgm = true;
    bool _effect = true;

    private void Awake()
    {
        // Keeps the manager, its music source and the pooled children parented under it alive
        // across scene loads.
        DontDestroyOnLoad(gameObject);
    }
    public float GetVolume()
    {
        return _volume;
    }
    public void SetBGM(bool enable)
    {
        _bgm = enable;
        if (_bgm)
        {
            // Re-enabling restarts the remembered track from the beginning rather than resuming
            // it.
            PlayBGM(_bgmName);
        }
        else
        {
            StopBGM();
        }
    }
    public bool GetBGM()
    {
        return _bgm;
    }
    public void SetEffect(bool enable)
    {
        _effect = enable;
    }
    public bool GetEffect()
    {
        return _effect;
    }
    public void Initialize()
    {
        _soundPool._root = transform;
        Dictionary<string, GameData.GameSound.Data> list = Singleton<DataManager>.Instance.GetSoundDic();
        foreach (var data in list)
        {
            // warmPool replaces any pool already stored for the same clip, so two table entries
            // sharing one clip leave only the last pool.
            _soundPool.warmPool(data.Value._clip, data.Value._count);
        }
    }
    public void PlayBGM(string name)
    {
        if (GameManager.LEAK)
        {
            return;
        }

        _bgmName = name;

        if (_bgm == false)
        {
            return;
        }

        // The music source is created on first use and reused afterward; the current track is
        // stopped before its clip is swapped.
        if (_bgmSource == null)
        {
            _bgmSource = gameObject.AddComponent<AudioSource>();
        }
        else
        {
            _bgmSource.Stop();
        }

        _bgmSource.clip = Singleton<DataManager>.Instance.GetAudioClip(name);

        // An unknown name leaves the clip null, so nothing plays, but the previous track has
        // already been stopped.
        if (_bgmSource.clip != null)
        {
            _bgmSource.minDistance = _minDistnace;
            _bgmSource.maxDistance = _maxDistance;
            _bgmSource.volume = _volume;

            _bgmSource.loop = true;
            _bgmSource.Play();
        }
    }
    public void StopBGM()
    {
        if (_bgmSource == null)
        {
            // Creating the source here lets StopBGM run before any PlayBGM call.
            _bgmSource = gameObject.AddComponent<AudioSource>();
        }
        if (_bgmSource != null)
        {
            _bgmSource.Stop();
        }
    }
    public void Play(string name)
    {
        if (GameManager.LEAK)
        {
            return;
        }

        if (_effect == false)
        {
            return;
        }

        AudioClip clip = Singleton<DataManager>.Instance.GetAudioClip(name);
        if (clip != null)
        {
            // The current _volume is copied onto the source at spawn time; later volume changes do
            // not reach sources that are already playing.
            AudioSource audioSource = _soundPool.spawnObject(clip, _minDistnace, _maxDistance, _volume);
            StartCoroutine(UpdateClip(audioSource));
        }
    }
    System.Collections.IEnumerator UpdateClip(AudioSource audioSource)
    {
        if (audioSource != null)
        {
            // WaitForSeconds counts scaled time, so a slowed timeScale holds the source out of its
            // pool for longer.
            yield return new WaitForSeconds(audioSource.clip.length);
        }
        _soundPool.releaseObject(audioSource);
    }
	
    public class SoundPool
    {
        public Transform _root;

        /// <summary>
        /// Clip to pool, used when spawning.
        /// </summary>
        private Dictionary<AudioClip, ObjectPool<AudioSource>> _clipLookup = new Dictionary<AudioClip, ObjectPool<AudioSource>>();
        /// <summary>
        /// Live source to the pool that produced it, used when releasing. An entry exists only
        /// between spawnObject and releaseObject.
        /// </summary>
        private Dictionary<AudioSource, ObjectPool<AudioSource>> _instanceLookup = new Dictionary<AudioSource, ObjectPool<AudioSource>>();

        public void warmPool(AudioClip clip, int size)
        {
            var pool = new ObjectPool<AudioSource>(() => InstantiatePrefab(clip), size);
            _clipLookup[clip] = pool;
        }

        public AudioSource spawnObject(AudioClip clip, float minDistance, float maxDistance, float volume)
        {
            return spawnObject(clip, Vector3.zero, Quaternion.identity, minDistance, maxDistance, volume);
        }

        AudioSource spawnObject(AudioClip clip, Vector3 position, Quaternion rotation, float minDistance, float maxDistance, float volume)
        {
            if (!_clipLookup.ContainsKey(clip))
            {
                warmPool(clip, 1);
            }

            var pool = _clipLookup[clip];

            var clone = pool.GetItem();
            clone.gameObject.SetActive(true);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.minDistance = minDistance;
            clone.maxDistance = maxDistance;
            clone.volume = volume;
            clone.Play();

            // Recorded so releaseObject can hand the source back to its owning pool.
            _instanceLookup.Add(clone, pool);
            return clone;
        }

        public void releaseObject(AudioSource clone)
        {
            clone.Stop();
            clone.gameObject.SetActive(false);

            if (_instanceLookup.ContainsKey(clone))
            {
                if (_root != null)
                {
                    // Reparents the source under the root in case it was moved while it was in
                    // use.
                    clone.transform.parent = _root;
                }

                _instanceLookup[clone].ReleaseItem(clone);
                _instanceLookup.Remove(clone);
            }
            else if (GameManager.DEBUG)
            {
                Debug.LogWarning("No pool contains the object: " + clone.name);
            }
        }

        AudioSource InstantiatePrefab(AudioClip clip)
        {
            {
                // Each pooled source gets its own GameObject named after the clip and starts
                // inactive until spawnObject activates it.
                GameObject obj = new GameObject(clip.name);
                AudioSource source = obj.AddComponent<AudioSource>();
                source.clip = clip;
                if (_root != null)
                {
                    obj.transform.parent = _root;
                }
                obj.SetActive(false);

                return source;
            }
        }
        public void PrintCount()
        {
            int count = 0;
            foreach (var data in _clipLookup)
            {
                // Totals the Count reported by every clip's pool.
                count += data.Value.Count;
            }
            if (GameManager.DEBUG)
            {
                Debug.Log("Sound pool count " + count);
            }
        }
    }
}
