/*
 * Ensures one object named "Singleton" exists, creating it from the Prefabs/Common/Singleton
 * resource when absent, then removes this component.
 */
using UnityEngine;

/// <summary>
/// シングルトンオブジェクトの作成
/// </summary>
public class LoadObject : MonoBehaviour {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LoadObject()
    {
    }

    void Awake()
    {
        GameObject instance = GameObject.Find("Singleton");
        if (instance == null)
        {
        	GameObject origin = Resources.Load("Prefabs/Common/Singleton") as GameObject;
            GameObject instanceTemp = Instantiate(origin);
            instanceTemp.name = "Singleton";
        }
        Destroy(this);
    }
}
