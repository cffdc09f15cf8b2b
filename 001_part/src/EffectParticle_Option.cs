using UnityEngine;

/// <summary>
/// Forces a fixed render queue on the listed renderers so particles draw in a set order relative to
/// the UI.
/// </summary>
public class EffectParticle_Option : MonoBehaviour {
    [SerializeField]
    int reQue = 4000;

    [SerializeField]
    Renderer[] render = new Renderer[10];

	// Use this for initialization
	void Start () {
	    // Loops a fixed 10 times, so render must hold at least 10 slots.
	    for( int i=0; i<10; i++ ){
            if( render[i] != null ){
                // Accessing .material makes a per-renderer material instance, so the queue change
                // does not touch the shared material.
                render[i].material.renderQueue = reQue;
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	}
}
