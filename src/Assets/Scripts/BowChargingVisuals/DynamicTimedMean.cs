/*
 * Keeps a running mean of values that fall inside a sliding time window. AddValue folds each value
 * in incrementally without trimming, so callers must call Update(time) to drop values older than
 * the window. Setting MaxTimeIn re-trims at the last time passed to Update.
 */
using System;
using System.Collections.Generic;

public class DynamicTimedMean
{
    public struct TimedValue
    {
        public float time;
        public float value;
    }


    protected Queue<TimedValue> _timedValues = new Queue<TimedValue>();
    protected float _mean = 0;
    protected float _maxTimeIn = 1;
    protected float _lastKnownTime = 0;



    /// <summary>
    /// Reading the mean with no values left throws NotSupportedException.
    /// </summary>
    public float Mean
    {
        get
        {
            // Informs that there is a problem if there is no value here.
            if (_timedValues.Count == 0) throw new NotSupportedException("No values.");
            return _mean;
        }
    }
    
    public float MaxTimeIn
    {
        get { return _maxTimeIn; }
        set
        {
            _maxTimeIn = value;
            Update(_lastKnownTime);
        }
    }
    
    public DynamicTimedMean(float maxTimeIn = 1)
    {
        _maxTimeIn = maxTimeIn;
    }
    


    public void AddValue(float time, float value)
    {
        AddValue(new TimedValue { time = time, value = value });
    }
    

    public void AddValue(TimedValue timedValue)
    {
        if (_timedValues.Count == 0)
            _mean = timedValue.value;
        else
        {
            float count = _timedValues.Count;
            // Example: a mean of 2 over 3 values, plus a new value 6, gives (2*3+6)/4 = 3.
            _mean = (_mean * count + timedValue.value) / (count + 1);
        }

        _timedValues.Enqueue(timedValue);
    }
    

    public void Update(float time)
    {
        // The comparison is strict: with a window of 1, a value stamped 1.0 is removed only once
        // time exceeds 2.0.
        while (_timedValues.Count > 0 && time > _timedValues.Peek().time + _maxTimeIn)
            RemovePeek();

        _lastKnownTime = time;
    }



    protected void RemovePeek()
    {
        float count = _timedValues.Count;
        _mean = (_mean * count - _timedValues.Dequeue().value) / (count - 1);
    }
}
