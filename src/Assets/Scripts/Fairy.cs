/*
 * Moves a fairy along a start, middle and end path in timed phases and reports when it can be
 * touched. SetActive begins the In phase at the start point. Update then lerps the fairy to the
 * middle point, a stopwatch holds it in Wait for _fairyTime milliseconds, and Out lerps it from
 * its current position to the end point before deactivating the object. The child Animation clip
 * is replayed whenever it stops, so it loops throughout.
 */
using System.Diagnostics;
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

public class Fairy : MonoBehaviour
{
    private enum Mode
    {
        Null,
        In,
        Wait,
        Out,
    }

    private Mode _currentMode = Mode.Null;

    private Animation _animation = null;

    public Transform _startTransform = null;
    public Transform _middleTransform = null;
    public Transform _endTransform = null;
    private float _moveTimer = 0f;

    private Stopwatch _stopWatch = new Stopwatch();

    /// <summary>
    /// Compared against Stopwatch.ElapsedMilliseconds, so 20000 keeps the fairy waiting, and
    /// touchable, for 20 seconds.
    /// </summary>
    private float _fairyTime = 20000f;

    private string _clipName = string.Empty;

    private Vector3 _startPosition = Vector3.zero;
    private Vector3 _endPosition = Vector3.zero;
    private Vector3 _movePosition = Vector3.zero;

    public void SetActive()
    {
        ChangeMode(Mode.In);
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public bool IsTouchable()
    {
        // Touches are accepted only while the fairy is parked in Wait, not while it is moving in
        // or out.
        if (_currentMode == Mode.Wait)
        {
            return true;
        }
        return false;
    }

    private void Start()
    {
        _animation = GetComponentInChildren<Animation>();
        if (_animation != null)
        {
            _clipName = _animation.clip.name;
        }
    }

    private void ChangeMode(Mode mode)
    {
        _currentMode = mode;
        if (_currentMode == Mode.In)
        {
            _moveTimer = 0f;
            transform.position = _startTransform.position;
            _startPosition = _startTransform.position;
            _endPosition = _middleTransform.position;
        }
        else if (_currentMode == Mode.Wait)
        {
            _stopWatch.Reset();
            _stopWatch.Start();
        }
        else
        {
            _moveTimer = 0f;
            _startPosition = transform.position;
            _endPosition = _endTransform.position;
        }
    }

    private void Update()
    {
        if (_animation != null)
        {
            if (_animation.isPlaying == false)
            {
                _animation.Play(_clipName);
            }
        }

        if (_currentMode == Mode.In)
        {
            // On the first frame the lerp factor is 0, so the fairy starts exactly at the start
            // point.
            _movePosition = Vector3.Lerp(_startPosition, _endPosition, _moveTimer);
            if (transform.position != _movePosition)
            {
                transform.position = _movePosition;
            }

            // The lerp factor grows by elapsed seconds, so each move takes about one second
            // whatever the frame rate. At 60 fps it passes 1 after roughly 61 frames, and Lerp
            // clamps any overshoot.
            _moveTimer += 1.0f * Time.deltaTime;

            if (_moveTimer > 1f)
            {
                ChangeMode(Mode.Wait);
            }
        }
        else if (_currentMode == Mode.Wait)
        {
            if (_stopWatch.ElapsedMilliseconds >= _fairyTime)
            {
                ChangeMode(Mode.Out);
            }
        }
        else if (_currentMode == Mode.Out)
        {
            _movePosition = Vector3.Lerp(_startPosition, _endPosition, _moveTimer);
            if (transform.position != _movePosition)
            {
                transform.position = _movePosition;
            }

            _moveTimer += 1.0f * Time.deltaTime;

            if (_moveTimer > 1.0f)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        // Stopping the timer while the fairy is inactive is harmless, because entering Wait resets
        // it before starting it again.
        if (_stopWatch != null)
        {
            _stopWatch.Stop();
        }
    }
}
