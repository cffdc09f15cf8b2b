/*
 * Plays a hit burst with NGUI tweens: one sprite fades out, a second scales up from zero while it
 * fades, and a flash fades in.
 */
using UnityEngine;

public class WgtRouletteHitEffect : MonoBehaviour {
    [SerializeField]
    private GameObject hitEffectA;
    [SerializeField]
    private GameObject hitEffectB_sclUP;
    [SerializeField]
    private GameObject hitEffectB_flash;

	// Use this for initialization
	void Start () {
	
	}
	
    public void StartHitEffect () {
        hitEffectA.GetComponent<UISprite>().alpha = 1.0f;
        TweenAlpha.Begin(hitEffectA,0.5f,0f);

        hitEffectB_sclUP.GetComponent<UISprite>().alpha = 0.5f;
        TweenAlpha.Begin(hitEffectB_sclUP, 0.6f, 0f);

        hitEffectB_sclUP.transform.localScale = Vector3.zero;
        TweenScale.Begin(hitEffectB_sclUP,0.6f,new Vector3(1.2f,1.2f,1f));

        hitEffectB_flash.GetComponent<UISprite>().alpha = 0.0f;
        TweenAlpha.Begin(hitEffectB_flash,0.4f,1.0f);
    }

    public void OnFinishedHitEffectB_Flash () {
        // Fades the flash back to zero over 0.1 s, after the 0.4 s fade-in.
        TweenAlpha.Begin(hitEffectB_flash,0.1f,0f);
    }
}
