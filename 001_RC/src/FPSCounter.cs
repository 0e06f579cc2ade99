using UnityEngine;

public class FPSCounter : MonoBehaviour
{

  public tk2dTextMesh txt;   
	float updateInterval = 0.5F;
	float accum = 0; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval


    void fpsCounter()
    {
        timeleft -= Time.deltaTime;
        // Dividing timeScale by deltaTime gives an instantaneous rate that drops to zero while the
        // game is paused; a zero deltaTime on the first frame would make this infinite.
        accum += (Time.timeScale) / Time.deltaTime;
        ++frames;
                        
        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format= "{0:F2} FPS";

            txt.text = System.String.Format(format, fps);

            if (fps<10)
            txt.color = Color.red;
            else if(fps<30)
            txt.color = Color.yellow;
            else
            txt.color = Color.green;

            // Restarting from the full interval discards any overshoot, so each reading spans at
            // least half a second.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
            txt.Commit();
        }
    }

    void Start()
    {
      //HACK: hide this component
      gameObject.SetActive( false );
      timeleft = updateInterval;
  }

  void Update()
  {
    fpsCounter();
  }
}
