/*
 * Holds game-wide static state for a golf round (ball, cup, flag, map objects, wind and
 * competition settings) together with helpers that read it. One scene instance sets the frame rate
 * and creates the storage folders in Awake, fixes the ball size in Start, and drops texture and
 * map references in OnDestroy. The placement helpers instantiate cup, pin and flag prefabs under a
 * given parent, by default at vec3_cupPosition, so that field has to be set first. The distance
 * helpers compare the ball with the cup, and calcMapCameraPosition caches the green and hole
 * bounds from mapData. The JSON, ranking and score formatting helpers work only on the values
 * passed to them.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;

public class Common : MonoBehaviour
{
    public static string maintenanceUrl;
    public static bool maintenanceMode;
    public static string navigateJS;
    public static string navigateJS_room;
    public static float swingSpeed = 0.0272f;
    public static float swingDownSpeed = 0.0544f;
    public static int swingShotPerFrame = 2;
    public static int clubPanelMoveSpeed = 8;
    public static List<Texture2D> BallTextures = new List<Texture2D>();
    public static List<Texture2D> BallTextures2D = new List<Texture2D>();
    public static List<Texture2D> BallIconTextures = new List<Texture2D>();

    public static int Gear = 0;

    public static Transform ball = null;

    public static Transform sphereBall = null;
    public static Transform displayBall = null;
    public static Vector3 ball_LastPos = Vector3.zero;
    public static int ball_Lastst;
    public static int ball_Firstst;
    public static Vector3 vec3_BallSize = new Vector3();
    static float _ballSize;
    public static Vector3 ballulerAngles = Vector3.zero;

    public static Vector3 cameraEulerAngles = new Vector3(90f, 0f, 0f);
    public static float lookedDownCameraTargetPosY = 0f;
    public static float shotLeftRight = 0f;
    public static float shotDownUp = 0f;
    public static Vector3 vec3_cupPosition = new Vector3();
    public static GameObject cupPinObject = null;
    public static GameObject cupFlagPrefab = null;
    public static GameObject cupFlagObject = null;
    public static GameObject cupObject = null;
    public static bool isHoleInOneGame = true;
    public static float sliderBackValue = 0.325f;
    public static float shotPower = 0f;
    public static int notReloadFlag = 0;

    public static float nearDotDispCal = 5f; // バック時の距離判定用

    public static bool holeByHoleFlag = false; // 論戦フラグ
    public static bool hasUnityPro = true;

    // Debug用 メインWebViewからゲーム開始する場合のみtrue
    public static bool debug_goGameFromMainWebView = false;

    //マップ読み込み時に使用するテクスチャ
    public static Texture2D cupFlagTex;
    public static Texture2D mapCG;

    //マップで使用する各オブジェクト
    public static GameObject mapSound;
    public static GameObject mapCommon;
    public static GameObject mapSkybox;
    public static GameObject mapBall;
    public static GameObject mapCaddie;
    public static GameObject mapData;
    public static GameObject mapData_LodTrees;
    public static GameObject mapData_LodTreesTop;
    public static GameObject mapData_OBobjects;
    public static GameObject mapData_OBTrees;
    public static GameObject mapData_OBTreesTop;

    ///<summary>
    ///パッティング判定用高さ補正マップ用球体
    /// </summary>
    static bool mapHightSW = false;
    public static Transform root3D;
    public static Transform[] prefabWater;
    public static int waterCnt;
    public static GameObject HightMapBall = null;
    public static bool phaseResult = false;
    public static int courseType = 0;
    public static int courseTime = 0;
    public static Transform pnlProgressLoad;
    public static bool isTutoEnd = false;
    public static bool buy_in_play = false;
    public static bool isFirstLoad = false;
    /// <summary>
    /// Keyed by bundle file name in getAssetBundleVersion, which returns 0 while this is still
    /// null.
    /// </summary>
    public static Dictionary<string, int> assetBundleVersion = null;

    //風の為の変数
    public static Vector3 wind = new Vector3(0, 0, 0);
    public static float windPower = 0f;

    //コンペで使う魔構築
    public static Bounds boundsGreen = new Bounds();
    public static Bounds boundsHole = new Bounds();
    public static AudioListener mListener;

    /// <summary>
    /// コンペ種別
    /// </summary>
    public enum COMPE_KIND_DATAS
    {
        NONE = 0,
        NORMAL = 1,
        HOLE_IN_ONE = 2,
        BIRDIE = 3,
        EAGLE = 4,
        CLOSEST_TO_THE_PIN = 5,
    };

    public static COMPE_KIND_DATAS compeKind = COMPE_KIND_DATAS.HOLE_IN_ONE;

    public static int remainHoleNum = 0; // コンペ用:ホールの残数
    public static int errId = 0; // コンペ用:Amlang上のerrorID

    public static bool isFog;
    public static string compeLogo;
    public static Texture2D compeLogoTex; // コンペ用
    public static Texture2D campaignTex;  // コンペ用:ゲーム中にフッター部分に表示されるバナー
    public static GameObject pnlActive = null;  //現在のコンペリザルトまで作成して一つの状態のパネルしか表示されていないとき
    public static string strPageTitle;  //現在のコンペリザルトまで作成して一つの状態のパネルしか表示されていないとき

    public enum ERR_ID
    {
        NONE = 0,
        SHOT_ERR = 102
    }

    void Awake()
    {
        maintenanceUrl = string.Empty;
        maintenanceMode = false;

        // captureFramerate also at 30 makes Time advance a fixed 1/30 s per frame regardless of
        // real elapsed time, so time-based motion follows the frame count.
        Application.targetFrameRate = 30;
        Time.captureFramerate = 30;

        // maps
        string localStragePath = null;
        // Needs an object named Singleton with a PlatformUtilObject beneath it in the scene;
        // otherwise the chained calls throw before any folder is made.
        PlatformUtilObject objPlatfomUtil = GameObject.Find("Singleton").GetComponentInChildren<PlatformUtilObject>();
        localStragePath = objPlatfomUtil.GetLocalStragePath();
        // The trailing slash makes FileInfo's Directory the maps folder itself, and
        // Directory.Create does nothing when it already exists, so repeated Awake calls leave it
        // as is.
        FileInfo fi = new FileInfo(localStragePath + "/maps/");
        fi.Directory.Create();

        // gears
        fi = new FileInfo(localStragePath + "/gears/");
        fi.Directory.Create();
        fi = null;
    }

    void Start()
    {
        // The ball size is fixed at 1, so vec3_BallSize becomes (1, 1, 1) once Start runs; before
        // that it is the zero vector.
        _ballSize = 1.0f;
        vec3_BallSize = new Vector3(_ballSize, _ballSize, _ballSize);
    }

    void OnDestroy()
    {
        // Static fields outlive this component, so clearing them here releases texture and map
        // references when the object is destroyed instead of carrying them into the next scene.
        BallTextures.Clear();
        BallTextures2D.Clear();

        cupFlagTex = null;

        mapCG = null;
        mapData = null;
        mapData_LodTrees = null;
        mapData_LodTreesTop = null;
        mapData_OBobjects = null;
        mapData_OBTrees = null;
        mapData_OBTreesTop = null;
        compeLogoTex = null;
    }

    /// <summary>
    /// ボールとカップの距離（3D）
    /// </summary>
    public static float cupToBallDistance()
    {
        // Needs ball to be assigned, and compares its local position with the cup position, so the
        // result is meaningful only when both share one parent space.
        return Vector3.Distance(ball.localPosition, vec3_cupPosition);
    }

    /// <summary>
    /// カップとボールの平面距離
    /// </summary>
    /// <returns></returns>
    public static float cupToBallPlaneDistance()
    {
        // Uses the stored ball_LastPos rather than the live ball transform and ignores height: a
        // ball 3 units off in x and 4 in z gives 5.
        float x = ball_LastPos.x - vec3_cupPosition.x;
        float z = ball_LastPos.z - vec3_cupPosition.z;

        return Mathf.Sqrt((x * x) + (z * z));
    }

    // 本当はカップの位置を調整する
    public static float cupBallElevation()
    {
        // ボールはめり込む対策
        float height = vec3_cupPosition.y - ball_LastPos.y + 0.1545f;
        // Positive when the cup sits above the ball; with equal y values the result is 0.1545.
        return height;
    }

    /// <summary>
    /// カップ設定
    /// </summary>
    public static void setCupObject(GameObject prefab, Transform p)
    {
        // The overloads without a position use vec3_cupPosition, so it must be set before they
        // run.
        Common.setCupObject(prefab, p, vec3_cupPosition);
    }

    /// <summary>
    /// カップ設定
    /// </summary>
    public static void setCupObject(GameObject prefab, Transform p, Vector3 pos)
    {
        // Each call replaces the cupObject reference with a new instance; the scale of 13 applies
        // in the parent's local space.
        cupObject = (GameObject)Instantiate(prefab);
        cupObject.transform.parent = p; // 親属性の設定
        cupObject.transform.localScale = new Vector3(13.0f, 13.0f, 13.0f);
        cupObject.transform.localPosition = pos;
    }

    /// <summary>
    /// カップ設定
    /// </summary>
    public static void setPinObject(GameObject prefab, Transform p)
    {
        Common.setPinObject(prefab, p, vec3_cupPosition);
    }

    /// <summary>
    /// カップ設定
    /// </summary>
    public static void setPinObject(GameObject prefab, Transform p, Vector3 pos)
    {
        cupPinObject = (GameObject)Instantiate(prefab);
        cupPinObject.transform.parent = p; // 親属性の設定
        cupPinObject.transform.localPosition = pos;
    }

    /// <summary>
    /// 旗設定
    /// </summary>
    public static void setFlagObject(GameObject prefab, Transform p, Texture2D tex)
    {
        Common.setFlagObject(prefab, p, vec3_cupPosition, tex);
    }

    /// <summary>
    /// 旗設定
    /// </summary>
    public static void setFlagObject(GameObject prefab, Transform p, Vector3 pos, Texture2D tex)
    {
        // Keeps the prefab in cupFlagPrefab alongside the new instance.
        cupFlagPrefab = prefab;
        cupFlagObject = (GameObject)Instantiate(prefab);
        // wind.z is used as a yaw angle in degrees, and the flag turns by its negative about the
        // up axis.
        cupFlagObject.transform.Rotate(Vector3.up, -wind.z);


        // The prefab needs a Cloth in its children, because the acceleration lines below use it
        // without a check.
        var cloth = cupFlagObject.gameObject.GetComponentInChildren<Cloth>();

        //額縁の回転分を加味して、旗の揺れの計算を行う
        var v3Rot = new Vector3(
            0.0f,
            -wind.z,
            0.0f
            );

        var quat = Quaternion.Euler(v3Rot);
        Vector3 Vec;

        // windPower is clamped to 7..20 for the steady push and to 5..20 for the random flutter: 3
        // gives 7 and 5, 12 gives 12 and 12, and 30 gives 20 and 20.
        float ca = Mathf.Max(7, Mathf.Min(20, windPower));
        float rn = Mathf.Max(5, Mathf.Min(20, windPower));
        // Both vectors are turned by the same yaw as the flag, so the steady push runs along the
        // rotated forward axis and the flutter along the rotated right axis.
        Vec = quat * (Vector3.forward * ca);
        cloth.externalAcceleration = Vec;
        Vec = quat * (Vector3.right * rn);
        cloth.randomAcceleration = Vec;
        // The flag stays inactive here, so it shows only after SetActive(true) is called on it.
        cupFlagObject.gameObject.SetActive(false);
        cupFlagObject.transform.parent = p; // 親属性の設定
        // Placed two units above the given position in the parent's space.
        cupFlagObject.transform.localPosition = pos + Vector3.up * 2;

        if (tex != null)
        {
            SkinnedMeshRenderer skinR = cloth.GetComponent<SkinnedMeshRenderer>();
            if (skinR != null)
            {
                // Reading material gives this renderer its own material instance, so the texture
                // change leaves other users of the prefab's material untouched.
                skinR.material.mainTexture = tex;
            }

        }
    }

    /// <summary>
    /// ボールがグリーン上にあるか
    /// </summary>
    /// <returns></returns>
    public static bool isBallOnGreen()
    {
        // Returns false in every case, whatever the ball's position.
        return false;
    }

    ///// <summary>
    ///// ボールが今現在グリーン上にあるか
    ///// </summary>
    ///// <returns></returns>
    public static bool isBallNowGreen()
    {
        return false;
    }

    /// <summary>
    /// ゲーム情報の入力
    /// </summary>
    /// <param name="inAnticipation"> Antici</param>
    public static void setPlayInfo(bool inAnticipation)
    {
    }

    /// <summary>
    /// Takes the text after the key by skipping the key plus two characters, which fits a key
    /// followed by a closing quote and a colon. For the text {"a":1,"list":[1,2]} and key list, i
    /// is 8 and the cut starts at 14 on '[', giving [1,2]}; with stopper it becomes [1,2].
    /// </summary>
    public static string jsonCutter(string reply, string key, bool stopper)
    {
        int i = reply.IndexOf(key);

        // Returns null both when the key is missing and when it sits at index 0.
        if (i <= 0) return null;

        string s = reply.Substring(i + key.Length + 2);

        if (stopper)
        {
            // The closing character depends only on the first character, and anything not starting
            // with '[' is cut at the first '}'. The cut ends at the first match, so a nested array
            // or object ends the result at its inner bracket; when no match exists, IndexOf gives
            // -1 and the result is empty.
            string stop = (s[0] == '[') ? "]" : "}";

            s = s.Substring(0, s.IndexOf(stop) + 1);
        }

        return s;
    }

    /// <summary>
    /// WWWチェック
    /// </summary>
    /// <returns></returns>
    public static bool wwwCheck(WWW www, string message, Transform errorDialog)
    {
        if (message == null)
            message = www.error;

        // Returns true whenever the request reported an error; only with a non-null errorDialog
        // does it log the response text and pause the editor via Debug.Break.
        if (www.error != null) {
            if (errorDialog != null) {
                Debug.LogError(www.text);
                Debug.Break();
            }

            return true;
        }

        return false;
    }

    //初期化処理、計算のみ
    public static void calcMapCameraPosition()
    {
        // Without mapData nothing is updated, and the previous bounds and HightMapBall remain.
        if (mapData == null)
        {
            return;
        }
        // Stores the world-space renderer bounds of the Green and Hole models; a missing child or
        // renderer keeps the earlier value.
        Transform t = mapData.transform.FindChild("HoleModels/Green");
        if (t != null)
        {
            MeshRenderer mr = (t.gameObject.GetComponent("MeshRenderer")) as MeshRenderer;
            if (mr != null)
            {
                boundsGreen = mr.bounds;
            }
        }
        t = mapData.transform.FindChild("HoleModels/Hole");
        if (t != null)
        {
            MeshRenderer mr = (t.gameObject.GetComponent("MeshRenderer")) as MeshRenderer;
            if (mr != null)
            {
                boundsHole = mr.bounds;
            }
        }

        // GameObject.Find sees only active objects, so once the ball is deactivated below, later
        // calls no longer find it and reuse the stored reference.
        GameObject hModels = GameObject.Find("HightMapBall");
        if (hModels != null)
        {
            HightMapBall = hModels;
        }

        if (HightMapBall != null)
        {
            HightMapBall.SetActive(false);
        }
    }

    /// <summary>
    /// Score to "+X / ±0 / -X"
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    public static string score2text(int score)
    {
        string str;
        //positive
        if (score > 0) str = "+" + score;
        else if (score == 0) str = "±" + score;
        else str = "" + score;

        return str;

    }

    public static string rank2ordinal(int rank, string lang)
    {
        // Japanese appends 位 with no special cases, and any other lang value gets English
        // suffixes.
        if (lang == "Japanese") return rank + "位";

        // Last two digits of 11 to 13 take th before the last-digit rule applies: 112 gives 112th,
        // 21 gives 21st, 102 gives 102nd.
        if ((rank%100) >= 11 && (rank%100) <= 13) return rank + "th";
        switch (rank%10) {
        case 1: return rank + "st";
        case 2: return rank + "nd";
        case 3: return rank + "rd";
        default: return rank + "th";
        }
    }

    /// <summary>
    /// SetActiveRecursivelyのもじりの用意してたけど
    /// 使わないかもなぁ…
    /// </summary>
    /// <param name="bActive"></param>
    public static void SetActiveRecursively(GameObject target, bool bActive)
    {
        target.SetActiveRecursively(bActive);
    }

    /// <summary>
    /// プレイ中にクラブを確認して適切な装備に付け直すメソッド
    /// ...だったが、現在は全ての段位で全てのクラブが選択可能になったので、常に0を返すメソッドになっている
    /// </summary>
    /// <returns>0</returns>
    public static int GetAppropriateGear()
    {
        return 0;
    }

    /// <summary>
    /// jsonオブジェクトからkeyに対応するvalueを取り出す関数
    /// </summary>
    /// <param name="jsonString">使うjsonオブジェクト</param>
    /// <param name="property">取り出すvalueに対応するkey</param>
    /// <returns>keyに対応するvalue</returns>
    public static string GetVal(string jsonString, string property)
    {
        // Walks the token stream in order and returns the first property with this name, at any
        // nesting depth, whose value token is Double, Int or String. Other kinds such as Long,
        // Boolean, object or array are passed over and the scan continues, even into that value.
        JsonReader jr = new JsonReader(jsonString);
        while (jr.Read())
        {
            if (jr.Token.ToString() == "PropertyName" && jr.Value.ToString() == property)
            {
                jr.Read();
                if (jr.Token.ToString() == "Double" || jr.Token.ToString() == "Int" || jr.Token.ToString() == "String")
                {
                    return jr.Value.ToString();
                }
            }
        }
        // Null when no matching scalar value is found.
        return null;
    }

    /// <summary>
    /// jsonオブジェクトからkeyに対応する値のリストを取り出す関数
    /// </summary>
    /// <param name="jsonString">使うjsonオブジェクト</param>
    /// <param name="property">取り出すvalueリストに対応するkey</param>
    /// <returns>keyに対応するvalueリスト</returns>
    public static List<string> GetArray(string jsonString, string property)
    {
        // Returns null when the property never appears, and an empty list when its first
        // occurrence is not an array, since it returns right after that first match.
        List<string> vl = new List<string>();
        JsonReader jr = new JsonReader(jsonString);
        while (jr.Read())
        {
            if (jr.Token.ToString() == "PropertyName" && jr.Value.ToString() == property)
            {
                jr.Read();
                if (jr.Token.ToString() == "ArrayStart")
                {
                    // Reads until the first ArrayEnd token, so [1,[2,3],4] yields 1, 2 and 3.
                    // Scalar values inside objects within the array are collected as well.
                    while (jr.Token.ToString() != "ArrayEnd")
                    {
                        jr.Read();
                        if (jr.Token.ToString() == "Double" || jr.Token.ToString() == "Int" || jr.Token.ToString() == "String")
                        {
                            vl.Add(jr.Value.ToString());
                        }
                    }
                }
                return vl;
            }
        }
        return null;
    }
    /// <summary>
    /// urlから取得したバージョン情報を元にアセットバンドルのバージョンを取得する
    /// </summary>
    /// <returns></returns>
    public static int getAssetBundleVersion(string url)
    {
        // Any failure, such as a null assetBundleVersion or a file name that is not a key in it,
        // leaves version at 0. A url ending in /maps/course.unity3d looks up course.unity3d.
        int version = 0;
        try
        {
            string fileName = Path.GetFileName(url);
            version = assetBundleVersion[fileName];
        }
        catch (Exception)
        {
        }
        return version;
    }
}
