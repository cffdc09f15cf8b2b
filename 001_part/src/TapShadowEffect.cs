/*
 * Shows a fading shadow for the tapped lane. Start activates that lane's object, takes its
 * UITexture as texTapEffect and destroys the effect after 2 s.
 */
using UnityEngine;

public class TapShadowEffect : EffectBase
{
    [SerializeField]
    GameObject[] shadowObj = new GameObject[3];

    // Use this for initialization
    void Start()
    {
        ChangeEffect();

        Destroy( gameObject, 2.0f );
    }
  
    // Update is called once per frame
    void Update()
    {
        // Each frame closes 5% of the gap, so alpha goes 1, 0.95, 0.9025, and scale approaches 1.1
        // at a rate tied to frame rate.
        texTapEffect.transform.localScale = Vector3.Lerp(
            texTapEffect.transform.localScale, Vector3.one * 1.1f, 0.05f
        );

        texTapEffect.alpha = Mathf.Lerp(
            texTapEffect.alpha, 0.0f, 0.05f
        );
    }

    void ChangeEffect() {
        int lane = GetLane();

        switch( lane )
        {
            case 0: shadowObj[0].SetActive( true ); break;
            case 1: shadowObj[1].SetActive( true ); break;
            case 2: shadowObj[2].SetActive( true ); break;
        }

        texTapEffect = shadowObj[GetLane()].GetComponent<UITexture>();
    }
}
