/*
 * Measures frame timing in two ways. It averages real frame rate over half-second windows, and it
 * runs a 30-per-second logical frame counter. A ten-frame ring of slow flags decides whether each
 * real frame counts as one logical frame or as elapsed time times 30. Reset clears both sides, and
 * Start calls it once.
 */
using UnityEngine;

public class FrameCounter : MonoBehaviour {

	private int     mFrameCounter ;
	private float   realFrameCounter ;
	private int[]   mFrameSlow = new int[10];
	private int     mFrameSlowIndex = 0 ;
	private bool    mFrameSlowFlag = false ;
	private bool    mFrameUpdate = false ;
	private float   mFrameDelta = 0f ;
	
	public bool IsSlow(){
		return mFrameSlowFlag ;
	}

	public bool IsFast()
	{
		return fps > 31;
	}

	public bool isFpsUpdate()
	{
		// True on the frame a sample window closes, because Update has just reset frames to 0;
		// also true right after Reset.
		return frames == 0;
	}
	
	public float GetFps()
	{
		return fps;
	}

	public bool IsFrameUpdate(){
		return mFrameUpdate ;
	}


	void Start () {
		Reset ();
	}
	
	
	public void Reset()
	{
		mFrameCounter = 0;
		realFrameCounter = 0f;
		for( int i=0 ; i < mFrameSlow.Length; i++)
		{
			mFrameSlow[i] = 0;
		}
		mFrameSlowIndex = 0;
		mFrameSlowFlag = false ;
		mFrameDelta = 0f;
		lastInterval = Time.realtimeSinceStartup;
		frames = 0 ;
	}



	// フレームレート表示
	private float updateInterval = 0.5f;
	private float lastInterval;
	private int frames = 0;
	private float fps;
	void Update ()
	{
		frames++;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval) {
						// Example: 16 frames over 0.52 s gives an fps of about 30.8.
						fps = frames / (timeNow - lastInterval);
						frames = 0;
						lastInterval = timeNow;
		}

		// A frame counts as slow when it took at least 1/29 s; for example, 0.04 s times 29 is
		// 1.16.
		if( (Time.deltaTime * 29) >= 1f )
		{
			// 重くね？
			mFrameSlow[mFrameSlowIndex] = 1;

		}else{
			// 軽くね？
			mFrameSlow[mFrameSlowIndex] = 0;
		}
		
		
		mFrameSlowIndex++;
		if( mFrameSlowIndex >= mFrameSlow.Length ){
			mFrameSlowIndex = 0;
		}
		
		int sum = 0;
		foreach( int val in mFrameSlow){
			sum += val;
		}
		
		// Nine or ten slow frames out of the last ten lock the logical counter to one step per
		// real frame.
		if( sum > 8 ){
			mFrameCounter++;
			mFrameDelta = 1f ;
			mFrameSlowFlag = true ;
			mFrameUpdate = true ;
			realFrameCounter = mFrameCounter ;
		}
		else{ // 足りない分のフレームをここで補う
			// Otherwise elapsed time is converted into 30-per-second frames; for example, a 0.05 s
			// frame adds 1.5, and mFrameUpdate is true only when the integer count moves.
			mFrameDelta = Time.deltaTime * 30f ;
			realFrameCounter += mFrameDelta;
			mFrameSlowFlag = false ;
			int oldCounter = mFrameCounter ;
			mFrameCounter = (int)realFrameCounter;
			mFrameUpdate = oldCounter < mFrameCounter;
		}
	}
	
	public int  GetFrame()
	{
		return mFrameCounter ;
	}
	
	public float GetRealFrame(){
		return realFrameCounter ;
	}
	
	public float GetFrameDelta()
	{
		return mFrameDelta ;
	}
}
