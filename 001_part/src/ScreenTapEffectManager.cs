/*
 * Plays tap particle effects at the pointer. SetScreenTapEffectParent must run first to create ten
 * effect objects under the given transform; until then Update does nothing, because its transform
 * field is null. Each press reuses the next object in turn.
 */
using UnityEngine;

public class ScreenTapEffectManager : MonoBehaviour
{
    //tapエフェクト10個
    private GameObject[] m_ScreenTapEffect = new GameObject[10];
    private int effectID = 0;

    private Transform transform;
    private bool use_flg = true;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && this.transform != null && Camera.main != null && use_flg)
        {
            m_ScreenTapEffect[effectID].SetActive(true);
            m_ScreenTapEffect[effectID].transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_ScreenTapEffect[effectID].GetComponent<ParticleSystem>().Play();

            // Slots are used in a cycle, so the eleventh tap reuses slot 0 and moves it to the new
            // point.
            effectID++;
            if (10 <= effectID)
            {
                effectID = 0;
            }
        }
    }

    public void SetScreenTapEffectParent(Transform trans)
    {
        transform = trans;
        for (int i = 0; i < 10; i++)
        {
            m_ScreenTapEffect[i] = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Common/GameTapEffect_2"));

            m_ScreenTapEffect[i].transform.parent = transform;
            m_ScreenTapEffect[i].transform.localPosition = Vector3.zero;
            m_ScreenTapEffect[i].transform.localScale = Vector3.one;
        }
    }

    public void SetUseScreenTapEffect(bool set)
    {
        use_flg = set;
    }
}
