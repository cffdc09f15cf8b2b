/*
 * Shows a short loading indicator. LoadStart fades a panel in and lights the blocks of a ring one
 * after another. LoadEnd fades it out, after which the tween's finish callback stops the animation
 * and hides the panel. The static self points at the last instance whose Awake ran.
 */
using UnityEngine;
using System.Collections;

public class PnlLoadingShort : MonoBehaviour
{
    public static PnlLoadingShort self;

    [SerializeField]
    private GameObject alphaObg;

    [SerializeField]
    private UISprite[] spr_loadBlock = new UISprite[7];

    private Coroutine cor;
    private bool EndFlag = false;

    void Awake()
    {
        self = this;

        alphaObg.SetActive(false);

        // Blocks are spread evenly on a circle of radius 70; with seven blocks each step is 360/7,
        // about 51.4 degrees, and each block is turned by the same angle so it follows the ring.
        float spaceAngle = 360f / spr_loadBlock.Length;
        for (int i = 0; i < spr_loadBlock.Length; ++i)
        {
            spr_loadBlock[i].transform.localPosition = GetPosition(spaceAngle * i, 70);

            spr_loadBlock[i].transform.Rotate(new Vector3(0.0f, 0.0f, -spaceAngle * i));

            spr_loadBlock[i].enabled = false;
        }
    }

    void OnDestroy()
    {
        if (cor != null)
        {
            StopCoroutine(cor);
            cor = null;
        }
    }

    //　概要：半径と角度から座標を求める
    public Vector3 GetPosition(float angle, float radius)
    {
        // 幅座標
        float x = (float)Mathf.Sin(angle * (float)Mathf.PI / 180) * radius;
        // 高さ座標
        float y = (float)Mathf.Cos(angle * (float)Mathf.PI / 180) * radius;
        // Because x uses sine and y cosine, 0 degrees gives (0, radius) at the top and 90 gives
        // (radius, 0), so the ring runs clockwise.
        return new Vector3(x, y, 0.0f);
    }

    //-------------------------------
    // initialize
    //-------------------------------

    public void LoadStart()
    {
        if (cor != null)
        {
            StopCoroutine(cor);
            cor = null;
        }

        for (int i = 0; i < spr_loadBlock.Length; ++i)
        {
            spr_loadBlock[i].enabled = false;
        }

        cor = StartCoroutine(LoadAnim());
    }

    public void LoadEnd()
    {
        EndFlag = true;

        EventDelegate.Set(this.alphaObg.GetComponent<TweenAlpha>().onFinished, EndVisible);
        TweenAlpha.Begin(this.alphaObg, 0.3f, 0.0f);
    }

    private void EndVisible()
    {
        // After a LoadEnd the same TweenAlpha keeps EndVisible as its finish callback, so this
        // flag stops the fade-in from a later LoadAnim from hiding the panel when it finishes.
        if (EndFlag)
        {
            if (cor != null)
            {
                StopCoroutine(cor);
                cor = null;
            }

            this.alphaObg.GetComponent<TweenAlpha>().enabled = false;
            this.alphaObg.SetActive(false);

            EndFlag = false;
        }
    }

    private IEnumerator LoadAnim()
    {
        int loadCount = 0;

        this.alphaObg.SetActive(true);
        TweenAlpha.Begin(this.alphaObg, 0.3f, 1.0f);

        yield return new WaitForSeconds(0.3f);

        while (true)
        {
            spr_loadBlock[loadCount].enabled = true;

            // Only one block is lit at a time: the previous one is switched off, and at index 0
            // the previous one is the last block.
            if ((loadCount - 1) < 0)
            {
                spr_loadBlock[(spr_loadBlock.Length - 1)].enabled = false;
            }
            else
            {
                spr_loadBlock[(loadCount - 1)].enabled = false;
            }

            ++loadCount;

            if (loadCount >= spr_loadBlock.Length)
            {
                loadCount = 0;
            }
            yield return new WaitForSeconds(0.15f);
        }
    }
}
