/*
 * Shows one pooled effect prefab at this object's position. Initialize spawns the prefab from
 * PoolManager, takes its Animator, Animation and ParticleSystem lists from
 * ObjectManager.GetEffectInfo, starts them, and records the longest clip or particle duration. Two
 * coroutines then keep the instance on this transform and, for non-looping effects, deactivate
 * this GameObject when the effect is done. Deactivation runs Destroy, which stops and resets
 * everything and returns the instance to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEffect : MonoBehaviour
{
    public static Transform _defaultTransform = null;
    /// <summary>
    /// Lazily caches the scene's ObjectManager transform in a static field shared by all effects.
    /// </summary>
    public static Transform GetDefaultTransform()
    {
        if (_defaultTransform == null)
        {
            var objectManager = FindObjectOfType(typeof(ObjectManager)) as ObjectManager;
            _defaultTransform = objectManager.transform;
        }
        return _defaultTransform;
    }

    private GameData.Effect.Data? _data = null;
    private GameObject _instant = null;
    private float _startTime = 0.0f;
    private float _duration = 0.0f;
    private List<Animator> _animatorList = null;
    private List<Animation> _animationList = null;
    private List<ParticleSystem> _particleSystemList = null;
    private Quaternion _rotation;
    private Transform _billboard2DTransform = null;

    public GameData.Effect.Data? Data
    {
        get { return _data; }
    }

    private void Start()
    {
        _billboard2DTransform = Camera.main.gameObject.transform;
    }

    public void Initialize(GameData.Effect.Data? data)
    {
        if (data.HasValue == false)
        {
            if (GameManager.DEBUG)
            {
                Debug.Log("Null exception");
            }

            return;
        }

        if (GameManager.DEBUG)
        {
            Debug.Log("Create GameEffect : " + data.Value._name);
        }

        // Start time uses real time so the later remaining-duration check ignores time scale. The
        // cached lists are cleared and any previous instance is released, so a reused component
        // starts fresh.
        _startTime = Time.realtimeSinceStartup;
        _duration = 0.0f;
        _animatorList = null;
        _animationList = null;
        _particleSystemList = null;

        if (_instant != null)
        {
            PoolManager.ReleaseObject(_instant);
            _instant = null;
        }

        _data = data;
        // Rotation is captured once here, so later rotation of this object is not followed by
        // non-billboard effects.
        _rotation = transform.rotation;
        // Also set in Start, but fetched here so billboarding works when Initialize runs before
        // Start.
        _billboard2DTransform = Camera.main.gameObject.transform;

        _instant = PoolManager.SpawnObject(data.Value._prefab);
        if (_instant != null)
        {
            var info = ObjectManager.Instance.GetEffectInfo(_instant);
            if (info != null)
            {
                _animatorList = info.Value._animatorList;
                _animationList = info.Value._animationList;
                _particleSystemList = info.Value._particleSystemList;
            }
        }

        if (_animatorList != null)
        {
            for (int i = 0; i < _animatorList.Count; i++)
            {
                if (_animatorList[i] != null)
                {
                    _animatorList[i].Play("start");
                }
            }
        }

        if (_animationList != null)
        {
            for (int i = 0; i < _animationList.Count; i++)
            {
                if (_animationList[i] != null)
                {
                    _animationList[i].Play();
                    // _duration becomes the longest clip or particle duration: a 1.2 s clip and a
                    // 2.0 s particle system give 2.0.
                    if ((_animationList[i].clip != null) && (_duration < _animationList[i].clip.length))
                    {
                        _duration = _animationList[i].clip.length;
                    }
                }
            }
        }

        if (_particleSystemList != null)
        {
            for (int i = 0; i < _particleSystemList.Count; i++)
            {
                if (_particleSystemList[i] != null)
                {
                    _particleSystemList[i].Play();
                    if (_duration < _particleSystemList[i].duration)
                    {
                        _duration = _particleSystemList[i].duration;
                    }
                }
            }
        }

        // Stopping earlier coroutines keeps a previous Initialize's timer from deactivating this
        // reused effect early.
        StopAllCoroutines();
        StartCoroutine(UpdateTransform());
        StartCoroutine(UpdateEffect());
    }

    private IEnumerator UpdateTransform()
    {
        while (_instant != null)
        {
            _instant.transform.position = transform.position;

            if (_data.Value._type != GameData.Effect.Type.Billbaord_2D)
            {
                _instant.transform.rotation = _rotation;
            }
            else
            {
                // Billboard effects turn toward the main camera's position every frame instead of
                // keeping the stored rotation.
                _instant.transform.LookAt(_billboard2DTransform.position);
            }

            yield return null;
        }
    }

    private IEnumerator UpdateEffect()
    {
        if (_data != null)
        {
            // Looping effects never deactivate themselves, so something else must disable this
            // object.
            if (_data.Value._loop == false)
            {
                if (_data.Value._time > 0.0f)
                {
                    // A positive _time takes precedence over the clip lengths and is waited in
                    // scaled game time.
                    yield return new WaitForSeconds(_data.Value._time);
                }
                else
                {
                    if (_animatorList != null)
                    {
                        for (int i = 0; i < _animatorList.Count; i++)
                        {
                            if (_animatorList[i] != null)
                            {
                                // Each animator is awaited in turn until its layer 0 reaches a
                                // state named end.
                                while (_animatorList[i].GetCurrentAnimatorStateInfo(0).IsName("end") == false)
                                {
                                    yield return null;
                                }
                            }
                        }
                    }
                    // Then any remaining part of _duration is waited out: with a 2.0 s duration
                    // and 0.5 s of real time gone, 1.5 more seconds.
                    float playingTime = (Time.realtimeSinceStartup - _startTime);
                    if (playingTime < _duration)
                    {
                        yield return new WaitForSeconds(_duration - playingTime);
                    }
                }

                // Deactivating triggers OnDisable and therefore Destroy, which returns the
                // instance to the pool.
                gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        Destroy();
    }

    public void Destroy()
    {
        if (_animatorList != null)
        {
            for (int i = 0; i < _animatorList.Count; i++)
            {
                if (_animatorList[i] != null)
                {
                    _animatorList[i].Stop();
                }
            }
        }
        _animatorList = null;

        if (_animationList != null)
        {
            for (int i = 0; i < _animationList.Count; i++)
            {
                if (_animationList[i] != null)
                {
                    _animationList[i].Stop();
                    // Rewind and Clear reset clips and remove live particles, so the pooled
                    // instance starts clean when spawned again.
                    _animationList[i].Rewind();
                }
            }
        }
        _animationList = null;

        if (_particleSystemList != null)
        {
            for (int i = 0; i < _particleSystemList.Count; i++)
            {
                if (_particleSystemList[i] != null)
                {
                    _particleSystemList[i].Stop();
                    _particleSystemList[i].Clear();
                }
            }
        }
        _particleSystemList = null;

        if (_instant != null)
        {
            PoolManager.ReleaseObject(_instant);
        }
        // Clearing _instant also ends the UpdateTransform loop.
        _instant = null;
    }
}
