/*
 * Starts the app: after one frame it polls each frame until a GameObject named Singleton exists,
 * then opens the Login scene, with a white fade when Common.hasUnityPro is set, otherwise by a
 * direct level load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class InitPlatform : MonoBehaviour {

    private MainWebView mainWebView;

    // Use this for initialization
    IEnumerator Start()
    {
        // singletonが先に作られるのを待つ
        yield return null;
        GameObject singleton = null;
        while( singleton == null )
        {
            singleton = GameObject.Find( "Singleton" );
            yield return null;
        }

        if (Common.hasUnityPro)
            LoadTransition.Load("Login", LoadTransition.FADE_TIME, Color.white, null, null );
        else
            Application.LoadLevel("Login");
    }
	
	// Update is called once per frame
    void Update ()
    {
	}
}
