/*
 * Flashes a lane line. Init runs _Start, activates the lineObj entry for GetLane(), and takes that
 * entry's UITexture as texTapEffect. Update fades the texture only while its object is active.
 */
using UnityEngine;

public class EffectLine : EffectBase
{
    [SerializeField]
    GameObject[] lineObj = new GameObject[3];

    float repair_X;

    public void Init()
    {
        _Start();
        ChangeEffect();
    }

    void Start()
    {
        texTapEffect.gameObject.SetActive( false );
    }

    // Update is called once per frame
    void Update()
    {
        if( texTapEffect.gameObject.activeSelf )
        {
            _Update();

            if( GetNowTime() < 0.5f )
            {
                // Alpha holds at 1 until 0.1 s, is 0.5 at 0.175 s and reaches 0 at 0.25 s. Max
                // clamps the early negative value, and Mathf.Lerp clamps values above 1. From 0.5
                // s the object is deactivated.
                float interpotation_Time = Mathf.Max(0.0f, (GetNowTime() - 0.1f)/0.15f );
                float alpha = 1.0f * interpotation_Time;

                texTapEffect.alpha = Mathf.Lerp( 1.0f, 0.0f, alpha );
            }else{
                texTapEffect.gameObject.SetActive( false );
            }
        }
    }
 
    void ChangeEffect()
    {
        int lane = GetLane();

        switch( lane ) {
            case 0: lineObj[0].SetActive( true ); break;
            case 1: lineObj[1].SetActive( true ); break;
            case 2: lineObj[2].SetActive( true ); break;
        }

        // lane must be 0 to 2 to index lineObj.
        texTapEffect = lineObj[lane].GetComponent<UITexture>();
        texTapEffect.gameObject.SetActive( true );
        texTapEffect.alpha = 1.0f;
        texTapEffect.fillAmount = 1.0f;
        texTapEffect.invert = true;
    }
}
