/*
 * Wraps Unity's global time scale with static Pause and Run helpers and measures unscaled frame
 * time, so code can keep timing while timeScale is 0.
 */
using UnityEngine;

public class TimeController : SingletonBehaviour<TimeController>
{
    private static float PreviousRealTimeSinceStartup;
    public static float RealTimeDelta = 0;
    public static float RaceTime; //Race duration
    
    public float TimeScale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }

    private void Awake()
    {
        TimeScale = 1;

        RealTimeDelta = 0;
    }
    
    void Start()
    {
        PreviousRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

	public float dt;
	public float realTime;

    void Update()
    {
        // Uses realtimeSinceStartup, so the delta keeps counting while paused; the first Update
        // measures from Start.
        RealTimeDelta = Time.realtimeSinceStartup - PreviousRealTimeSinceStartup;
        PreviousRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    public static void Pause()
    {
        SingletonBehaviour<TimeController>.Instance.TimeScale = 0;
    }

    public static void Run()
    {
        SingletonBehaviour<TimeController>.Instance.TimeScale = 1;
    }
}
