/*
 * Each frame, Update checks the mode set by the last Set...Mode call and destroys the object once
 * that mode's condition holds. DontDestroy mode never destroys. ForcePlay and ForceStop drive the
 * object's active ParticleSystems and record whether the effect was told to stop. DontStop mode
 * reads that flag to choose between restarting finished systems and ending the effect. On destroy,
 * the effect unregisters itself from EffectsManager when one exists.
 */
using UnityEngine;

// A spawned particle effect: plays the ParticleSystems of its object and, by its mode, destroys it when done.
public class ParticleEffect : MonoBehaviour
{
    private enum Mode
    {
        DestroyWhenFinished,
        DestroyAfterTime,
        DontDestroy,
        DontStop
    }

    private Mode _Mode = Mode.DestroyWhenFinished;
    private float _DestroyTime;
    private bool _Stopped;

    /// <summary>
    /// True if any active ParticleSystem on this object or its children is playing. With no systems
    /// at all it is false, so DestroyWhenFinished removes such an object on its first Update.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void SetDestroyWhenFinishedMode()
    {
        _Mode = Mode.DestroyWhenFinished;
    }

    public void SetDestroyAfterTimeMode(float time)
    {
        _Mode = Mode.DestroyAfterTime;
        // Stores an absolute deadline: called at Time.time 10 with 3, it gives 13, and Update
        // destroys the object on the first frame from 13 on.
        _DestroyTime = Time.time + time;
    }

    public void SetDontDestroyMode()
    {
        _Mode = Mode.DontDestroy;
    }

    public void SetDontStopMode()
    {
        _Mode = Mode.DontStop;
        // Clearing the flag keeps an earlier ForceStop from ending the effect as soon as its
        // systems finish.
        _Stopped = false;
    }

    public void ForcePlay()
    {
        _Stopped = false;
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            system.Play();
        }
    }

    public void ForceStop()
    {
        _Stopped = true;
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            system.Stop();
        }
    }

    private void Update()
    {
        switch (_Mode)
        {
            case Mode.DestroyAfterTime:
                if (Time.time >= _DestroyTime)
                {
                    Destroy(gameObject);
                }
                break;
            case Mode.DestroyWhenFinished:
                if (!IsPlaying)
                {
                    Destroy(gameObject);
                }
                break;
            case Mode.DontStop:
                if (!IsPlaying)
                {
                    if (_Stopped)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {
                        // Restarts the systems whenever all have finished, so the effect loops
                        // until ForceStop sets the flag; the next idle frame after that destroys
                        // it.
                        ForcePlay();
                    }
                }
                break;
        }
    }

    private void OnDestroy()
    {
        if (EffectsManager.Get() != null)
        {
            EffectsManager.Get().UnregisterParticleEffect(this);
        }
    }
}
