/*
 * Simulates a car that cruises near a target speed, brakes to a halt at random intervals, waits a
 * random time and drives on. Each frame the driver state machine only sets a pedal amount. Speed
 * is then integrated from that pedal and the body tilts toward the resulting acceleration, so all
 * three steps read the same pedal value. Entering braking and leaving a stop trigger the engine
 * sounds, and currentSpeed is what other code reads to move the world.
 */
using System;
using UnityEngine;

public class CarController : MonoBehaviour
{
    [SerializeField]
    private float cruiseSpeed = 20f;

    [SerializeField]
    private float speedTolerance = 1.5f;
    
    [SerializeField]
    private float maxAcceleration = 4f;
    [SerializeField]
    private float maxDeceleration = 6f;
    
    [SerializeField]
    private float maxPitchAngle = 1f;

    [SerializeField]
    private float pitchLerpSpeed = 1f;
    
    [SerializeField]
    private float minDistanceBetweenStops = 5f;
    [SerializeField]
    private float maxDistanceBetweenStops = 20f;
    
    [SerializeField]
    private float minRedDuration = 2f;
    [SerializeField]
    private float maxRedDuration = 15f;

    [SerializeField]
    private AudioSource driveStart;
    [SerializeField]
    private AudioSource driveStop;
    [SerializeField]
    private AudioSource driveFx;
    
    /// <summary>
    /// Never below zero, because UpdateSpeed clamps it after every step.
    /// </summary>
    public float currentSpeed { get; private set; }
    
    private Quaternion _initialRotation;
    /// <summary>
    /// 1 is full throttle and negative values brake, scaled by maxAcceleration or maxDeceleration
    /// respectively.
    /// </summary>
    private float _pedalPressAmount;

    private enum DriverState { Cruising, Braking, Stopped }
    private DriverState _state;
    
    private float _timeDrivingSinceLastStop;
    private float _nextStopIn;
    private float _redLightTimer;

    private void Awake()
    {
        _initialRotation = transform.localRotation;
        
        // _state still holds its default, Cruising, here, so the drive loop sound starts at once.
        if (_state == DriverState.Cruising && driveFx) 
            driveFx.Play();
        
        ScheduleNextStop();
    }
    
    private void SetPedalPressAmount(float amount)
    {
        _pedalPressAmount = amount;
    }

    private void Update()
    {
        UpdateDriverBehaviour();
        UpdateSpeed();
        UpdateRotation();
    }

    private void UpdateDriverBehaviour()
    {
        switch (_state)
        {
            case DriverState.Cruising:
                _timeDrivingSinceLastStop += Time.deltaTime;
                // Keeps speed within a band. With 20 and 1.5, below 18.5 is full throttle, above
                // 21.5 is half braking, and in between the pedal is released so speed holds.
                if (currentSpeed < cruiseSpeed - speedTolerance)
                    SetPedalPressAmount(1f);
                else if (currentSpeed > cruiseSpeed + speedTolerance)
                    SetPedalPressAmount(-0.5f);
                else
                    SetPedalPressAmount(0f);

                bool timeToStop = _timeDrivingSinceLastStop >= _nextStopIn;
                if (timeToStop)
                {
                    PlayStopSequence();
                    _state = DriverState.Braking;
                }
                break;

            case DriverState.Braking:
                SetPedalPressAmount(-1f);
                // Speed reaches exactly zero through the clamp in UpdateSpeed. At -6 per second, a
                // car at 20 stops in about 3.3 seconds.
                if (currentSpeed <= 0f)
                {
                    currentSpeed = 0f;
                    _redLightTimer = UnityEngine.Random.Range(minRedDuration, maxRedDuration);
                    _state = DriverState.Stopped;
                }
                break;

            case DriverState.Stopped:
                SetPedalPressAmount(0f);
                _redLightTimer -= Time.deltaTime;
                if (_redLightTimer <= 0f)
                {
                    _timeDrivingSinceLastStop = 0f;
                    ScheduleNextStop();
                    PlayStartSequence();
                    _state = DriverState.Cruising;
                }
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ScheduleNextStop()
    {
        // Both bounds act as seconds of cruising time, since the result is compared with a time
        // counter.
        _nextStopIn = UnityEngine.Random.Range(minDistanceBetweenStops, maxDistanceBetweenStops);
    }

    private void UpdateSpeed()
    {
        float targetAcceleration = _pedalPressAmount >= 0f ? _pedalPressAmount * maxAcceleration : _pedalPressAmount * maxDeceleration; 
        currentSpeed += targetAcceleration * Time.deltaTime;
        currentSpeed = Mathf.Max(currentSpeed, 0f);
    }
    
    private void UpdateRotation()
    {
        float targetAcceleration = _pedalPressAmount >= 0f ? _pedalPressAmount * maxAcceleration : _pedalPressAmount * maxDeceleration;
        // Dividing by the larger limit makes full braking tilt by exactly maxPitchAngle. With
        // limits 4 and 6, full throttle gives -4/6 of it and full braking gives +1 times it.
        float pitchTarget = -targetAcceleration / Mathf.Max(maxAcceleration, maxDeceleration) * maxPitchAngle;
        Quaternion targetRotation = _initialRotation * Quaternion.Euler(pitchTarget, 0f, 0f);
        // Lerping by a per-frame fraction smooths the tilt instead of snapping to the target.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, pitchLerpSpeed * Time.deltaTime);
    }

    private void PlayStartSequence()
    {
        if (driveStart) driveStart.Play();
        if (driveFx)
        {
            // Starts the running loop only after the start clip ends, so the two sounds do not
            // overlap.
            if (driveStart?.clip != null)
                driveFx.PlayDelayed(driveStart.clip.length);
            else
                driveFx.Play();
        }
    }

    private void PlayStopSequence()
    {
        if (driveFx) driveFx.Stop();
        if (driveStop) driveStop.Play();
    }
}
