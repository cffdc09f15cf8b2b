/*
 * Animates a cover over a roulette item. While the parent roulette is playing and its outer wheel
 * is decelerating, the cover rises and fades faster on each frame until it deactivates itself.
 * Whenever play is off, its position, speeds and alpha are reset.
 */
using UnityEngine;

public class SprItemCover : MonoBehaviour {


    WgtRoulleteControl wgtRouletteControl;

    /// <summary> 処理速度 </summary>
    float coverSpeed;

    float speedMoveVol;
    /// <summary> 初期位置 </summary>
    Vector3 startPos;

    /// <summary> 画像のアルファ値 </summary>
    float spriteAlpha = 1.0f;

    /// <summary> 徐々に消滅させる量 </summary>
    float alphaMoveVol = 0.005f;

	void Start () {
        wgtRouletteControl = gameObject.GetComponentInParent<WgtRoulleteControl>();
        startPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
        if (wgtRouletteControl.GetPlayRoulette())
        {
            if (wgtRouletteControl.GetRouletteMaxSpeed())
            {
                coverSpeed = speedMoveVol;
                //Y座標上に処理
                transform.localPosition += new Vector3(0, coverSpeed, 0.0f);
                speedMoveVol += 1.0f;

                // Both rates grow per frame, not per second. Alpha losses run 0.005, 0.009, 0.013
                // and so on, so the total first passes 1 on the 22nd frame, after the cover has
                // risen 0+1+...+21 = 231 units.
                spriteAlpha -= alphaMoveVol;
                //画像のアルファ値を徐々に小さくしていく
                transform.GetComponent<UISprite>().alpha = spriteAlpha;
                alphaMoveVol += 0.004f;
            }
            //消滅
            if (spriteAlpha <= 0.0f)
            {
                spriteAlpha = 0.0f;
                gameObject.SetActive(false);
            }
        }else
        {
            // A deactivated cover skips Update, so this reset runs only after the cover is
            // reactivated.
            transform.localPosition = startPos;
            speedMoveVol = 0.0f;
            alphaMoveVol = 0.005f;
            spriteAlpha = 1.0f;
            transform.GetComponent<UISprite>().alpha = spriteAlpha;
        }
	}

    public void SetCoverActive(bool active)
    {
        this.gameObject.SetActive(active);
    }
}
