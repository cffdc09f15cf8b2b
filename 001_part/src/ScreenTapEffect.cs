using UnityEngine;

/// <summary>
/// Hides a tap effect once its particles finish so it can be reused.
/// </summary>
public class ScreenTapEffect : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if( !GetComponent<ParticleSystem>().isPlaying )
        {
            gameObject.SetActive(false);
        }
	}
}
