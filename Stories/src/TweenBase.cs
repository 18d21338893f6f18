using UnityEngine;
using System;

/// <summary>
/// Drives a time-based animation as a small state machine. StartIn or StartOut enters a phase. Each
/// frame ProcessUpdate advances timePassed, maps it through that phase's AnimationCurve and hands
/// the result to the subclass's UpdateValue. A finished phase then ends the tween or moves on
/// according to type: SINGLE plays one phase, PING_PONG plays one leg and its return with an
/// optional WAIT between them, and LOOP alternates until stopped.
/// </summary>
public abstract class TweenBase : MonoBehaviour
{   
    /// <summary>
    /// Phase lengths in seconds; timePassed is divided by them to find the position on the curve.
    /// </summary>
    public float inDuration = 0.5f;
    public float outDuration = 0.5f;
    /// <summary>
    /// Pause inserted between phases for PING_PONG and LOOP; SINGLE never enters WAIT.
    /// </summary>
    public float waitTime = 0; 
    /// <summary>
    /// Curve outputs go to UpdateValue unclamped, so values outside 0..1 overshoot wherever the
    /// subclass's interpolation allows it.
    /// </summary>
    public AnimationCurve animationIn;
    public AnimationCurve animationOut;   
    /// <summary>
    /// Decide whether the wait follows an IN or an OUT phase; they have no effect when waitTime is
    /// 0.
    /// </summary>
    public bool waitOnInEnd = true;
    public bool waitOnOutEnd = true;    
    public Action onComplete;
    public enum AnimationType { SINGLE, PING_PONG, LOOP }
    
    public TweenBase.AnimationType type = TweenBase.AnimationType.SINGLE;
    public enum TweenState { STOPPED, IN, OUT, WAIT }
    
    protected TweenBase.TweenState _currentState;
    /// <summary>
    /// State to enter when the current WAIT ends.
    /// </summary>
    protected TweenBase.TweenState _nextState;    
    protected bool _isPaused;
    
    public bool autoStart = false;
    
    protected float timePassed;
    /// <summary>
    /// Set by StartIn and StartOut and cleared after a finished phase; PING_PONG uses it to tell
    /// its first leg from its return leg.
    /// </summary>
    protected bool firstPass = false;
    protected bool inited = false;
        
    public TweenBase.TweenState currentState
    {
        get { return _currentState; }
    }
    
    public bool isPlaying
    {
        get { return _currentState != TweenState.STOPPED; }
    }
    
    public bool isPaused
    {
        get { return _isPaused; }
    }
    
    protected virtual void Init()
    {
        inited = true;
    }
    
    /// <summary>
    /// Unity calls this before the first Update, so autoStart begins the IN phase without any
    /// caller.
    /// </summary>
    protected void Start()
    {
        if(autoStart)
        { StartIn(); }
    }
        
    /// <summary>
    /// Ignored unless the tween is STOPPED, which is why ProcessUpdate sets STOPPED itself before
    /// chaining into the next phase.
    /// </summary>
    public void StartIn()
    {
        if (currentState == TweenState.STOPPED)
        {
            timePassed = 0;
            _currentState = TweenState.IN;
            firstPass = true;
            Init();            
        }
    }
    
    public void StartOut()
    {
        if (currentState == TweenState.STOPPED)
        {
            timePassed = 0;
            _currentState = TweenState.OUT;
            firstPass = true;
            Init();            
        }
    }
    
    /// <summary>
    /// setFinishValues writes UpdateValue(1), the raw end value rather than a curve output;
    /// onComplete runs only when dispatchCompleteEvent is set.
    /// </summary>
    public void Stop(bool setFinishValues = false, bool dispatchCompleteEvent = false)
    {
        _currentState = TweenState.STOPPED;
        if(!inited)
        {
            Init();
        }
        
        if(setFinishValues)
        {
            if(type == TweenBase.AnimationType.SINGLE)
            {
                UpdateValue(1);
            }
            else if(type == TweenBase.AnimationType.PING_PONG)
            {
                // Looping types are marked OUT while the final value is written; STOPPED is set
                // right after.
                _currentState = TweenState.OUT;
                UpdateValue(1);
            }
            else if (type == TweenBase.AnimationType.LOOP)
            {
                _currentState = TweenState.OUT;
                UpdateValue(1);
            }
        }

        _currentState = TweenState.STOPPED;

        if(dispatchCompleteEvent)
        { Finish(); }
    }

    public void Pause()
    {
        _isPaused = true;
    }
    
    public void Resume()
    {
        _isPaused = false;
    }
    
    protected void Update()
    {
        ProcessUpdate(Time.deltaTime);
    }
    
    /// <summary>
    /// The argument is added as a frame delta, not set as an absolute time, so five steps of 0.1
    /// advance the tween 0.5 seconds.
    /// </summary>
    public void EditorDebugUpdate(float timePassed)
    {
        ProcessUpdate(timePassed);
    }
    
    
    
    protected void ProcessUpdate(float deltaTime)
    {
        if (currentState != TweenState.STOPPED && !_isPaused)
        {
            timePassed += deltaTime;
            bool finishingState = false;
            
            if (_currentState == TweenState.WAIT)
            {
                // No value is written while waiting; WAIT ends once timePassed reaches waitTime.
                finishingState = timePassed >= waitTime;
            }
            else
            if (_currentState == TweenState.IN)
            {                
                // With inDuration 0.5 and timePassed 0.6, the percent clamps to 1, the curve's end
                // value is written and the phase ends.
                float percent = Mathf.Clamp01(timePassed / inDuration);
                float value = animationIn.Evaluate(percent);
                UpdateValue(value);
                if (percent >= 1)
                { finishingState = true; }
            }
            else
            {
                float percent = Mathf.Clamp01(timePassed / outDuration);
                float value = animationOut.Evaluate(percent);
                UpdateValue(value);
                if (percent >= 1)
                { finishingState = true; }
            }
            
            if (finishingState)
            {
                // Time past the end of the phase is dropped, not carried into the next phase.
                timePassed = 0;
                
                if (type == TweenBase.AnimationType.SINGLE)
                {
                    Finish();
                }
                else
                if (type == TweenBase.AnimationType.PING_PONG)
                {
                    if (_currentState == TweenState.WAIT)
                    {
                        _currentState = _nextState;
                    }
                    else
                    {
                        // Without a wait: IN ends, StartOut sets firstPass again, and the reset
                        // below clears it, so the OUT that follows calls Finish. With a wait: IN
                        // goes to WAIT, WAIT resumes OUT, and that OUT finishes.
                        if(!firstPass)
                        {
                            Finish();
                        }
                        else
                        {
                            if (_currentState == TweenState.IN)
                            {
                                if (waitTime > 0 && waitOnInEnd)
                                {
                                    _nextState = TweenState.OUT;
                                    _currentState = TweenState.WAIT;
                                }
                                else
                                {                                    
                                    _currentState = TweenState.STOPPED;
                                    StartOut();
                                }
                            }
                            else
                            if (_currentState == TweenState.OUT)
                            {
                                if (waitTime > 0 && waitOnOutEnd)
                                {
                                    _nextState = TweenState.IN;
                                    _currentState = TweenState.WAIT;
                                }
                                else
                                {
                                    _currentState = TweenState.STOPPED;
                                    StartIn();
                                }
                            }
                        }
                    }
                    // Runs after any StartIn or StartOut above, so it overrides the firstPass they
                    // just set.
                    firstPass = false;
                }
                else
                if (type == TweenBase.AnimationType.LOOP)
                {
                    // LOOP never calls Finish here; it keeps alternating until Stop,
                    // FastForwardIn, FastForwardOut or Reset sets STOPPED.
                    if (waitTime > 0)
                    {
                        if (_currentState == TweenState.WAIT)
                        {
                            _currentState = _nextState;
                        }
                        else
                        if (_currentState == TweenState.IN)
                        {
                            if (waitOnInEnd)
                            {
                                _nextState = TweenState.OUT;
                                _currentState = TweenState.WAIT;
                            }
                            else
                            {                                
                                _currentState = TweenState.STOPPED;
                                StartOut();
                            }
                        }
                        else
                        {
                            if (waitOnOutEnd)
                            {
                                _nextState = TweenState.IN;
                                _currentState = TweenState.WAIT;
                            }
                            else
                            {                                
                                _currentState = TweenState.STOPPED;
                                StartIn();
                            }
                        }
                    }
                    else
                    {
                        if (currentState == TweenState.IN)
                        {							
							_currentState = TweenState.STOPPED;
                            StartOut();
                        }
                        else
                        if (currentState == TweenState.OUT)
                        {							
							_currentState = TweenState.STOPPED;
                            StartIn();
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Writes the IN curve's value at 1 whatever the current state, then completes with onComplete
    /// or stops silently; a null curve skips the write.
    /// </summary>
    public void FastForwardIn(bool dispatchCompleteEvent = false)
    {
        if (!inited)
        {
            Init();
        }
        
        if (animationIn != null)
        {
            float value = animationIn.Evaluate(1);
            UpdateValue(value);
        }
        
        if (dispatchCompleteEvent)
        { Finish(); }
        else
        { _currentState = TweenState.STOPPED; }
    }
    
    public void FastForwardOut(bool dispatchCompleteEvent = false)
    {
        if (!inited)
        {
            Init();
        }
        
        if (animationOut != null)
        {
            float value = animationOut.Evaluate(1);
            UpdateValue(value);
        }
        
        if (dispatchCompleteEvent)
        { Finish(); }
        else
        { _currentState = TweenState.STOPPED; }
    }   
    
    /// <summary>
    /// Sets the property to the IN curve's start value and stops without raising onComplete.
    /// </summary>
    public void Reset()
    {
        if (!inited)
        {
            Init();
        }
        
        if (animationIn != null)
        {
            float value = animationIn.Evaluate(0);
            UpdateValue(value);
        }
        _currentState = TweenState.STOPPED;
    }
    
    /// <summary>
    /// The state is STOPPED before onComplete runs, so the callback can call StartIn or StartOut to
    /// chain another phase.
    /// </summary>
    protected void Finish()
    {
        _currentState = TweenState.STOPPED;
        
        if (onComplete != null)
        { onComplete(); }
    }
    
    /// <summary>
    /// Gives the position in the in, wait, out timeline as a fraction of TotalTime. With durations
    /// 0.5, 1 and 0.5 and 0.25 s into OUT, (0.5 + 1 + 0.25) / 2 = 0.875. STOPPED gives 0.
    /// </summary>
    public float CurrentNormalizedTime()
    {
        float result = 0f;
        switch (_currentState)
        {
            case TweenState.IN:
                result = timePassed;
                break;
            case TweenState.OUT:
                result = inDuration + waitTime + timePassed;
                break;
            case TweenState.WAIT:
                result = inDuration + timePassed;
                break;
        }
        return result / TotalTime();
    }
    
    public float TotalTime()
    {
        return inDuration + outDuration + waitTime;
    }
    
    protected Vector3 Lerp(Vector3 start, Vector3 end, float progress)
    {
        // Vector3.Lerp clamps progress, so overshoot is extrapolated by hand: start 0, end 10 and
        // progress 1.2 give 12 instead of 10.
        if(progress > 1f || progress < 0f ) // extrapolation break lerp accuracy
        {
            return start + (end - start) * progress;
        }
        return Vector3.Lerp(start, end, progress);
    }
    
    /// <summary>
    /// Subclasses write their property at percent between their start and end values; percent is a
    /// curve output, not the normalized time.
    /// </summary>
    protected abstract void UpdateValue(float percent);
    /// <summary>
    /// These copy the current property into the start value, the end value or the backup that
    /// RestoreAfterPreview writes back.
    /// </summary>
    public abstract void CacheCurrentAsStartValue();
    public abstract void CacheCurrentAsFinishValue();
    public abstract void CacheForPreview();
    public abstract void RestoreAfterPreview();
}
