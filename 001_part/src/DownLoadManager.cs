/*
 * Keeps a registry of resources keyed by name, holding textures, audio clips, strings or other
 * objects. Callers fill it with SetResource, fetch it in one pass started by LoadStart, and read
 * it back through the typed getters. SetResource builds each key from a base name, a size suffix
 * from sizeDic and an optional two-digit number. GetErrorObj then checks the key against
 * per-letter size rules and lengths: failing entries get a placeholder texture or string at once,
 * while most valid ones start as null. LoadResouce_ downloads only the null entries, reading audio
 * from StreamingAssets and everything else as asset bundles through AssetBundleControl, and writes
 * each result back into the same dictionary. loadResCoroutine is null whenever no pass is running,
 * which GetLoadEnd reports; ResetDic stops a pass and empties the registry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダウンロードマネージャー
/// </summary>
public class DownLoadManager : MonoBehaviour {

    /// <summary>
    /// Sentinel returned by GetAssetName for a key whose first letter it does not recognise;
    /// LoadResouce_ compares against it to send such keys to the Error scene instead of downloading
    /// them.
    /// </summary>
    const string errorCode = "c_00000_0_";  // エラー文字
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code reaches the live component through it;
    /// a second instance would overwrite it.
    /// </summary>
    public static DownLoadManager self = null;

    //==============================
    // プロパティ
    //==============================
    [SerializeField]
    private Coroutine     loadResCoroutine = null;   // 画像取得コルーチンバッファ
    /// <summary>
    /// Found in Awake under the parent object; LoadResouce_ queues asset bundle downloads on it and
    /// hands finished containers back to its unload list.
    /// </summary>
    private AssetBundleControl  assetBundleControl;

    //ダウンロード用画像格納用Dictionary(キー,値（画像はstring）別の型になったらobject）
    private Dictionary<string, object> LoadResouce = new Dictionary<string, object>();
    
    //エラー処理用テクスチャ
    [SerializeField]
    private Texture[]  texCardError = new Texture[4];
    /// <summary>
    /// Size variants; every value except MAX has a suffix in sizeDic, and MAX means "no suffix"
    /// throughout the key-building code.
    /// </summary>
    public enum SIZE
    {
        SS, S, SH, M, L, LL, R, MAX
    }  // SIZE

    /// <summary>
    /// Result of GetType, chosen by the stored value's exact runtime type; NONE covers missing
    /// keys, null entries and any other type.
    /// </summary>
    public enum TYPE
    {
        NONE, TEXTURE, AUDIOCRIP, STRING
    }  // TYPE

    /// <summary>
    /// Suffix appended to a base name per size, e.g. SIZE.LL turns "c1234" into "c1234_ll"; MAX has
    /// no entry.
    /// </summary>
    private Dictionary<SIZE, string> sizeDic = new Dictionary<SIZE, string>()
    {
        { SIZE.SS, "_ss" },
        { SIZE.S,  "_s" },
        { SIZE.SH, "_sh" },        
        { SIZE.M,  "_m" },
        { SIZE.L,  "_l" },
        { SIZE.LL, "_ll" },        
        { SIZE.R,  "_r" },
    };  // sizeDic

    /// <summary>
    /// Accepted full key length (name plus size suffix plus number) per first letter, checked in
    /// GetErrorObj; a first letter missing from this table makes the key an error entry.
    /// </summary>
    private Dictionary<string, int> nameSizeDic = new Dictionary<string, int>(){
        {"c",  11},
        {"v",  12},
        {"m",   7},
        {"j",   7},
        {"i",   9},
        {"b",   5},
        {"s",   5},
        {"a",   9},
        {"d",   7},
        {"t",   5},
        {"r",   5},
    };


    [SerializeField]
    private AudioClip debug_Audio;
    /// <summary>
    /// Shown in the Inspector; Update copies the registry's entry count into it every frame.
    /// </summary>
    [SerializeField]
    private int debug_DicSize;

   
    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        //初期化
        LoadResouce.Clear();
        // loadResCoroutine doubles as the busy flag: null means no load pass is running, which
        // LoadStart and GetLoadEnd rely on.
        loadResCoroutine = null;

        //static変数にThisを
        self = gameObject.GetComponent<DownLoadManager>();
        // Requires a parent transform; the AssetBundleControl is searched for among that parent's
        // children.
        assetBundleControl = transform.parent.GetComponentInChildren<AssetBundleControl>();
    }

    /// <summary>
    /// 最初のフレームの前に呼ばれる
    /// </summary>
    private void Start () {

    }

    /// <summary>
    /// 1フレームごとに呼ばれる
    /// </summary>
	private void Update () {
        // Mirrors the registry size into the serialized debug field so it can be watched at
        // runtime.
        debug_DicSize = LoadResouce.Count;
    }

    /// <summary>
    /// オブジェクトが削除されたとき
    /// </summary>
    private void OnDestroy()
    {
        // Other code reading self then sees null rather than a destroyed component.
        self = null;
        LoadResouce.Clear();
    }

    /// <summary>
    /// 画像取得コルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadResouce_()
    {
        // The keys are copied first because the loop and its callbacks assign values into
        // LoadResouce, which can invalidate an enumerator over the live key collection; keys added
        // after this point wait for the next LoadStart.
        var keys = new List<string>(LoadResouce.Keys);
        // Count of loads started but not yet reported back; each start adds one, each completion
        // callback subtracts one, and the wait loop at the end runs until it is back to zero.
        int current = 0;
        foreach (var key in keys)
        {
            string assetName = GetAssetName(key);

            // Only null entries are fetched; SetResource already stored placeholders, "error"
            // strings or key strings for the rest, and a non-null value also covers entries filled
            // by an earlier pass.
            if (LoadResouce[key] != null)
            {
                //ダウンロードする前にすでに別の値が入っていたり、情報が正確で無かった場合    
            }
            else if (assetName == errorCode)
            {
                //エラー文字と合致    
                Debug.Log("この画像は何にも対応しておりません");
                // An unrecognised first letter loads the Error scene, but the loop still goes on
                // with the remaining keys.
                LoadTransition.Load("Error", LoadTransition.FADE_ERROR_TIME);
            }
            else if (assetName == "alarm/")
            {
                //音データの場合（StreamingAssetsから読み込む）

                // コールバック
                StreamingAssetCallBack cb_ = 
                    delegate(string sprName_, AudioClip audio_)
                {
                    // The handle was stored under this key by the StartCoroutine call below before
                    // this callback can run, because LoadStreamingAsset yields on its WWW request
                    // first; it is stopped and then replaced by the clip.
                    Coroutine coroutine_ = LoadResouce[sprName_] 
                        as Coroutine;
                    //通信を停止させる
                    StopCoroutine(coroutine_);
                    //読み込んだ音データを格納
                    LoadResouce[sprName_] = audio_;
                    // カウント
                    current -= 1;
                };
                // コルーチン
                LoadResouce[key] 
                    = StartCoroutine(LoadStreamingAsset(key, cb_));
                // カウント
                current += 1;
            }
            else
            {
                //通常のアセットバンドルフロー
                string resPath = UserConfig.html_base
                    + "res/assetbundles/"
                    + assetName
                    + UserConfig.assetBundle;
                // For key "j1234_m" the asset name is "texture/", so the URL becomes html_base +
                // "res/assetbundles/texture/" + assetBundle + "j1234_m.unitydata".
                string dlFilePath = resPath + key + ".unitydata";
                // Handed to RegisterDownloadQueue; the DONE branch casts container.userObject to
                // string and uses it as the entry name, so that user object must be this key.
                var arg = key;

                AssetBundleCallback ac =
                (AssetBundleCallbackStatus stat_container, ref AssetBundleContainer container) => {

                    switch (stat_container)
                    {
                        case AssetBundleCallbackStatus.INIT:
                            break;
                        case AssetBundleCallbackStatus.START:
                            break;
                        case AssetBundleCallbackStatus.DONE:
                            // mainAsset is stored as it is, so its runtime type decides which
                            // getter (GetTexture, GetGameobject and so on) later accepts it.
                            string sprName = (string)container.userObject;
                            object tex = container.assetBundle.mainAsset;
                            //Container削除
                            assetBundleControl.AddUnloadList(container);
                            LoadResouce[sprName] = tex;
                            current -= 1;
                            break;
                        case AssetBundleCallbackStatus.ERROR:
                            Debug.Log("画像読み込みエラー");
                            // Clearing the handle makes GetLoadEnd report true while the Error
                            // scene is loaded.
                            loadResCoroutine = null;
                            LoadTransition.Load("Error", LoadTransition.FADE_ERROR_TIME);
                            break;
                        default:
                            break;
                    }
                };
                // Counted before queuing so the callback's decrement always has a matching
                // increment.
                current += 1;
                assetBundleControl.RegisterDownloadQueue(dlFilePath, 
                                                         0, 
                                                         ac, 
                                                         arg);
            }
        }
        //読み込み中のものが無くなるまで終わらない
        while (current > 0)
        {
            // Polls once per frame until every started load has reported back.
            yield return null;
        }
        // Marks the pass finished for GetLoadEnd and lets LoadStart begin another.
        loadResCoroutine = null;
    }

    /// <summary>
    /// StreamingAssetsから音データを取得する
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadStreamingAsset(
                    string resName_, 
                    StreamingAssetCallBack cb)
    {
        //文字作成
        string resName = resName_;

        string stremingPath = Application.streamingAssetsPath;

        string filePath_ = "/alarm/Android/" + resName + ".mp3";

        filePath_ = "file://" + stremingPath + filePath_;

        Debug.Log("Start::LoadStreamingAsset::" + filePath_);
        var data_ = new WWW(filePath_);
        // Suspends the coroutine until the WWW request completes.
        yield return data_;

        Debug.Log("End::LoadStreamingAsset::" + filePath_);

        // GetAudioClip(false) asks for a non-3D clip; the clip is renamed to its key before being
        // handed to the callback.
        AudioClip audio_ = data_.GetAudioClip(false);
        audio_.name = resName;

        // The callback stores the clip under resName and decrements the pending count in
        // LoadResouce_.
        cb(resName, audio_);
        yield break;
    }

    /// <summary>
    /// リソースに値を設定（基本的に使用できない）
    /// </summary>
    /// <param name="resName_"></param>
    /// <param name="obj_"></param>
    private void AddResource(string resName_ = "", object obj_ = null)
    {
        // First registration wins: a duplicate key is logged and its new value dropped, so
        // registering a name again never resets an entry that is already loaded.
        if (!LoadResouce.ContainsKey(resName_))
        {
            LoadResouce.Add(resName_, obj_);
        }
        else
        {
            Debug.Log("すでに同じデータが入っています::" + resName_);
        }
    }

    /// <summary>
    /// 画像保存処理の開始
    /// </summary>
    public void LoadStart()
    {
        //Debug
        Debug_Dic();

        // A pass already in progress is left alone; entries registered meanwhile are not picked up
        // until a later call.
        if (loadResCoroutine == null)
        {
            loadResCoroutine = StartCoroutine(LoadResouce_());
        }
    }

    /// <summary>
    /// 画像リソース情報格納（単発用）
    /// </summary>
    /// <param name="resName_">画像名（サイズ部分は無くてよい）</param>
    /// <param name="size_">ペアになっているサイズ</param>
    /// <param name="num_">行数（ネームの２桁の数字）
    /// </param>
    public void SetResource(
                        string resName_, 
                        SIZE size_, 
                        int num_ = 0)
    {
        //値の作成
        string key_ = resName_;
        // With SIZE.MAX the key is the bare name and num_ is ignored; otherwise e.g. ("c1234567",
        // SIZE.M, 3) gives the key "c1234567_m_03".
        if (size_ != SIZE.MAX)
        {
            key_ += GetSize(size_);

            //ナンバーがある場合
            if (num_ != 0)
            {
                key_ += GetNum(num_);
                // GetErrorObj decides the starting value: a placeholder or string for entries that
                // fail validation or need no download, and null for those the next LoadStart must
                // fetch.
                AddResource(key_, GetErrorObj(resName_, size_, num_));
            }
            else
            {
                AddResource(key_, GetErrorObj(resName_, size_));
            }
        }
        else
        {
            AddResource(key_, GetErrorObj(resName_, SIZE.MAX));
        }
    }

    /// <summary>
    /// 画像リソース情報格納（複数用）
    /// </summary>
    /// <param name="resName_">画像配列</param>
    /// <param name="size_">ペアになっているサイズ</param>
    /// <param name="num_">行数（ネームの下2桁の数字）
    /// </param>
    public void SetResource(
                string[] resName_, 
                SIZE size_ = SIZE.MAX, int[] num_ = null)
    {
        // num_, when given, needs at least as many elements as resName_; a zero number adds no
        // suffix but is still passed on to GetErrorObj.
        for (int i = 0; i < resName_.Length; i++)
        {
            //値の作成
            string key_ = resName_[i];
            // As in the single version, SIZE.MAX ignores the number array entirely.
            if (size_ != SIZE.MAX)
            {
                key_ += GetSize(size_);

                if (num_ != null)
                {
                    //ナンバーがある場合
                    if (num_[i] != 0)
                    {
                        key_ += GetNum(num_[i]);
                    }
                    AddResource(key_, GetErrorObj(resName_[i], size_, num_[i]));
                }
                else
                {
                    AddResource(key_, GetErrorObj(resName_[i], size_));
                }
            }
            else
            {
                AddResource(key_, GetErrorObj(resName_[i], SIZE.MAX));
            }
        }
    }

    /// <summary>
    /// リソースのキーから画像AssetBundle名を呼ぶ
    /// </summary>
    /// <param name="key_"></param>
    /// <returns></returns>
    private string GetAssetName(
                        string key_)
    {
        string firstKey_ = string.Empty;
        // An empty key gives an empty first letter, which falls to the default case and returns
        // errorCode.
        if (key_ != string.Empty)
        {
                firstKey_ = key_.Substring(0, 1);
        }
        else
        {
            firstKey_ = string.Empty;
        }
            

        string resAssetName_ = string.Empty;
        // Only the first character picks the bundle folder; e.g. "c..." maps to "card/", while s,
        // m, b and v all share "sound/".
        switch (firstKey_)
        {
            //アラーム
            case "a":
                // LoadResouce_ treats "alarm/" as the StreamingAssets audio path rather than an
                // asset bundle download.
                resAssetName_ = "alarm/";
                break;
            //カード
            case "c":
                resAssetName_ = "card/";
                break;

            //音
            case "s":
                resAssetName_ = "sound/";
                break;
            case "m":
                resAssetName_ = "sound/";
                break;
            case "b":
                resAssetName_ = "sound/";
                break;

            //テクスチャ
            case "j":
                resAssetName_ = "texture/";
                break;
            //スマホから音を出してるやつ
            case "v":
                resAssetName_ = "sound/";
                break;

            //image
            case "i":
                resAssetName_ = "texture/";
                break;
                
            //spirit
            case "d":
                resAssetName_ = "texture/";
                break;
            //PC画面のテクスチャ
            case "t":
                resAssetName_ = "texture/";
                break;
            //背景
            case "r":
                resAssetName_ = "texture/";
                break;

            default:
                resAssetName_ = errorCode;
                break;
        }
        return resAssetName_;
    }

    /// <summary>
    /// サイズをimageの形に変更する（外部から呼ばれることは無い）
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private string GetSize(
                    SIZE key_ = SIZE.MAX)
    {
        SIZE size_ = key_;

        string size = string.Empty;

        // MAX maps to an empty suffix, and so does any size without a sizeDic entry.
        if (key_ == SIZE.MAX)
        {
            size = string.Empty;
        }
        //キーにがある場合
        else if (sizeDic.ContainsKey(size_))
        {
            size += sizeDic[size_];
        }
        else
        {
            size = string.Empty;
        }
        return size;
    }

    /// <summary>
    /// 番数をimageの形に変更する（外部から呼ばれることは無い）
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private string GetNum(int num_ = 0)
    {
        string num = string.Empty;
        if (num_ == 0)
        {
            num = string.Empty;
        }
        else
        {
            // Pads to at least two digits after an underscore: 3 gives "_03", 12 gives "_12", 123
            // gives "_123"; zero produces no suffix.
            num = "_" + num_.ToString("D2");
        }
        return num;
    }

    /// <summary>
    /// リソースにいれる値を決める（外部から呼ばれることは無い）
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private object GetErrorObj(
                    string resName_, 
                    SIZE size_, 
                    int num_ = 0)
    {
        // Stays null for valid entries that must be downloaded; errorFlag_ collects every
        // validation failure below.
        object resultObj = null;

        string key = resName_;

        string firstKey = string.Empty;
        string sizeKey = string.Empty;
        string numKey = string.Empty;
        bool errorFlag_ = false;

        // errorType widens the accepted key length: 1 for a three-character suffix such as "_sh"
        // or "_ll", 2 for "s" keys with no size, plus 3 when an "i" key carries a number.
        int errorType = 0;
        string errorFormat = string.Empty;

        // x==== 画像名が空ではセットできない
        if (key != string.Empty)
        {
            // An empty name skips every later check and counts as an error with no first letter.
            firstKey = key.Substring(0, 1);
        }
            
        else
        {
            firstKey = string.Empty;
            errorFlag_ = true;
        }

        if(!errorFlag_)
        {
            // x==== サイズ名と行数の作成
            sizeKey = GetSize(size_);
            numKey = GetNum(num_);
        

            //主キー判定
            switch (firstKey)
            {
                //カード
                case "c":
                    //サイズ判定
                    switch(sizeKey)
                    {
                        case "_sh":
                            // For "_sh" cards the third character of the name must not be "3";
                            // e.g. "c13..." fails.
                            if (key.Substring(2, 1) == "3")
                            {
                                errorFlag_ = true;
                            }
                            break;
                        case "_m":
                            break;
                        case "_l":
                            break;
                        case "_ll":
                            break;
                        default:
                            // Cards accept only _sh, _m, _l and _ll; SIZE.MAX, with its empty
                            // suffix, fails here.
                            errorFlag_ = true;
                            break;
            
                    }

                    //番数判定
                    if (key.IndexOf("00000") > 0)
                    {
                        errorFlag_ = true;
                    }
                    
                    break;
                //音
                case "m":
                    //サイズ判定
                    switch(sizeKey)
                    {
                        case "_s":
                            break;
                        case "_l":
                            break;
                        default:
                            errorFlag_ = true;
                            break;
                    }
                
            
                    break;

                //テクスチャ
                case "j":
                    //サイズ判定
                    switch(sizeKey)
                    {
                        case "_m":
                            break;
                        case "_l":
                            break;
                        default:
                            errorFlag_ = true;
                            break;
                    }
                
            
                    break;

                //スキル
                case "i":
                    //サイズ判定
                    switch(sizeKey)
                    {
                        case "_s":
                            break;
                        case "_m":
                            break;
                        case "_r":
                            break;
                        default:
                            errorFlag_ = true;
                            break;
                    }
            
            
                    break;

                //スピリット
                case "d":
                    //サイズ判定
                    switch(sizeKey)
                    {
                        case "_s":
                            break;
                        case "_m":
                            break;
                        default:
                            errorFlag_ = true;
                            break;
                    }
                
            
                    break;

                //音（サイズ無し）
                case "s":
                    //サイズ判定
                    switch(sizeKey)
                    {
                        case "":
                            // Keys starting with "s" must have no size; errorType 2 then lets them
                            // be two characters longer than the table value, so 5 or 7 characters
                            // pass.
                            errorType = 2;
                            break;
                        default:
                            errorFlag_ = true;
                            break;
                    }
                    break;
                default:
                    // Letters without a case here, such as a, b, v, t and r, skip the size check
                    // and go straight to the length check.
                    break;
            }

            //サイズ判定
            if (sizeKey.Length > 2)
            {
                // A three-character suffix overwrites errorType with 1.
                errorType = 1;
            }

            //番数判定
            if (numKey != string.Empty && firstKey == "i")
            {
                //特殊処理
                errorType += 3;
            }
        
            // Rebuilds the same key SetResource produced, since GetNum(0) adds nothing, so the
            // length check sees the real key.
            key = key + sizeKey + numKey;
            //キー判定

            if (nameSizeDic.ContainsKey(firstKey))
            {
                //文字数判定
                if (key.Length != nameSizeDic[firstKey] + errorType
                && key.Length != nameSizeDic[firstKey])
                {
                    var num = (nameSizeDic[firstKey] + errorType);
                    Debug.Log("文字の長さが不正です::" 
                        + "目標値::" + num
                        + "現在値::" + key.Length);
                    Debug.Log("文字の長さが不正です::画像名::" + key);

                    errorFlag_ = true;
                }
            }
            else
            {
                Debug.Log("このキーは存在していません::画像名::" + key);
                errorFlag_ = true;
            }
        }

        if (errorFlag_)
        {
            //エラー表示
            errorFormat = string.Empty;
            // Cards and "t" keys get texCardError[3], "j", "i" and "d" keys get texCardError[2],
            // and the audio-like letters get the string "error".
            switch(firstKey)
            {
                //カード
                case "c":
                    resultObj = texCardError[3];
                    break;
                //SE
                case "v":
                    resultObj = "error";
                    break;
                //音
                case "m":
                    resultObj = "error";
                    break;
                //テクスチャ
                case "j":
                    resultObj = texCardError[2];
                    break;
                //スキル
                case "i":
                    resultObj = texCardError[2];
                    break;
                //音
                case "b":
                    resultObj = "error";
                    break;
                //音
                case "s":
                    resultObj = "error";
                    break;
                //アラーム
                case "a":
                    resultObj = "error";
                    break;
                //スピリット
                case "d":
                    resultObj = texCardError[2];
                    break;
                //PC画面のテクスチャ
                case "t":
                    resultObj = texCardError[3];
                    break;
                default:
                    break;
            }

            // Letters with no placeholder, including an empty name and "r", get an empty string,
            // so the entry is non-null and LoadResouce_ will not download it.
            if (resultObj == null)
            {
                resultObj = errorFormat;
            }
        }
        else
        {
            //正処理
            switch(firstKey)
            {
                // Valid "a" keys, and "i" keys with "_r", store their own key string, which
                // GetSpriteName returns; every other valid key stays null and is downloaded by the
                // next pass.
                case "a":
                    resultObj = key;
                    break;
                case "i":
                    switch(sizeKey)
                    {
                        case "_r":
                            resultObj = key;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        return resultObj;
    }

    /// <summary>
    /// 画像取得処理が終わっているか
    /// </summary>
    /// <returns>画像取得処理待ち状態であるかどうか</returns>
    public bool GetLoadEnd()
    {
        // True whenever no pass is running: before the first LoadStart, after a pass ends, after
        // ResetDic, and after a download error.
        return loadResCoroutine == null;
    }


    /// <summary>
        /// 画像のタイプを取得(texture2d(SpriteのTexture),AudioClip(音データ),string(その他))
    /// </summary>
    /// <param name="texName_"></param>
    /// <param name="size_"></param>
    /// <param name="num_"></param>
    /// <returns></returns>
    public TYPE GetType(
        string texName_, SIZE size_, int num_ = 0)
    {

        // The key is built as in SetResource, so callers must pass the same name, size and number;
        // a Texture of a type other than Texture2D reports NONE.
        TYPE type_ = TYPE.NONE;
        //値の作成
        string key_ = texName_;
        if (size_ != SIZE.MAX)
            key_ += GetSize(size_);
        if (num_ != 0)
            key_ += GetNum(num_);

        //キーにがある場合
        if (LoadResouce.ContainsKey(key_))
        {
            if (LoadResouce[key_] != null)
            {
                if (LoadResouce[key_].GetType() == typeof(Texture2D))
                {
                    //Texture2Dの場合
                    type_ = TYPE.TEXTURE;
                }
                else if (LoadResouce[key_].GetType() == typeof(AudioClip))
                {
                    //AudioClipの場合
                    type_ = TYPE.AUDIOCRIP;
                }
                else if (LoadResouce[key_].GetType() == typeof(string))
                {
                    //stringの場合
                    type_ = TYPE.STRING;
                }
            }
            else
            {
                type_ = TYPE.NONE;
            }
        }
        return type_;
    }

    /// <summary>
    /// GameObject取得
    /// </summary>
    /// <param name="objName_"></param>
    /// <param name="size_"></param>
    /// <param name="num_"></param>
    /// <returns></returns>
    public GameObject GetGameobject(
                    string objName_, SIZE size_, int num_ = 0)
    {

        // A null entry that is still awaiting download returns null without logging; only a
        // missing key or a non-GameObject value is logged.
        GameObject resObj = null;
        //値の作成
        string key_ = objName_;
        if (size_ != SIZE.MAX)
            key_ += GetSize(size_);
        if (num_ != 0)
            key_ += GetNum(num_);

        //キーにがある場合
        if (LoadResouce.ContainsKey(key_))
        {
            if (LoadResouce[key_] != null)
            {
                if (LoadResouce[key_].GetType() == typeof(GameObject))
                {
                    resObj = LoadResouce[key_] as GameObject;
                }
                else
                {
                    Debug.Log("タイプがおかしいです");
                }
            }
        }
        else
        {
            Debug.Log("値が設定されていません::" + key_);
        }
        return resObj;
    }

    /// <summary>
    /// 画像取得（単発用）
    /// </summary>
    /// <param name="texName_"></param>
    /// <param name="size_"></param>
    /// <param name="num_"></param>
    /// <returns></returns>
    public Texture GetTexture(string texName_, SIZE size_, int num_ = 0)
    {
        Texture resObj = null;
        //値の作成
        string key_ = texName_;
        if (size_ != SIZE.MAX)
            key_ += GetSize(size_);
        if (num_ != 0)
            key_ += GetNum(num_);

        //キーにがある場合
        if (LoadResouce.ContainsKey(key_))
        {
            if (LoadResouce[key_] != null)
            {
                // The exact Texture2D check means an entry holding any other Texture type is
                // logged and null is returned.
                if (LoadResouce[key_].GetType() == typeof(Texture2D))
                {
                    resObj = LoadResouce[key_] as Texture;
                }
                else
                {
                    Debug.Log("タイプがおかしいです");
                }
            }
        }
        else
        {
            Debug.Log("値が設定されていません::" + key_);
        }
        return resObj;
    }

    /// <summary>
    /// 画像取得（複数用）
    /// </summary>
    /// <param name="texName_"></param>
    /// <param name="num_"></param>
    /// <returns></returns>
    public Texture[] GetTexture(
                string[] texName_, SIZE size_, int[] num_ = null)
    {
        Texture[] resObj = new Texture[texName_.Length];
        for (int i = 0; i < texName_.Length; i++)
        {
            // A null num_ means no numbers; otherwise it needs at least as many elements as
            // texName_.
            int num = num_ == null ? 0 : num_[i];
            resObj[i] = GetTexture(texName_[i],size_,num);
        }
        return resObj;
    }
    /// <summary>
    /// 画像取得（複数用）
    /// </summary>
    /// <param name="texName_"></param>
    /// <param name="num_"></param>
    /// <returns></returns>
    public Texture[] GetTexture(
        string[] texName_, SIZE[] size_, int[] num_ = null)
    {
        Texture[] resObj = new Texture[texName_.Length];
        for (int i = 0; i < texName_.Length; i++)
        {
            // A null size_ or num_ array means SIZE.MAX or no number for every element.
            SIZE size = size_ == null ? SIZE.MAX : size_[i];
            int num   = num_ == null ? 0 : num_[i];
            resObj[i] = GetTexture(texName_[i], size, num);
        }
        return resObj;
    }

    /// <summary>
    /// 音データ取得
    /// </summary>
    /// <param name="audioName_"></param>
    /// <param name="size_"></param>
    /// <returns>音データ</returns>
    public AudioClip GetAudioClip(
                    string audioName_, SIZE size_ = SIZE.MAX)
    {

        AudioClip resObj = null;
        //値の作成
        string key_ = audioName_;

        // Audio keys never carry a number suffix, so audio must be registered with num_ 0.
        if (size_ != SIZE.MAX)
            key_ += GetSize(size_);

        //キーにがある場合
        if (LoadResouce.ContainsKey(key_))
        {
            if (LoadResouce[key_] != null)
            {
                if (LoadResouce[key_].GetType() == typeof(AudioClip))
                {
                    AudioClip tmp = LoadResouce[key_] as AudioClip;
                    resObj = tmp;

                }
                else if (LoadResouce[key_].GetType() == typeof(string))
                {
                    // "error" is the value GetErrorObj stores for audio-type names that failed
                    // validation.
                    if (LoadResouce[key_].ToString() == "error")
                    {
                        Debug.Log("音データの設定エラーです::" + key_);
                    }
                    else
                    {
                        Debug.Log("タイプがおかしいです");
                    }
                }
                else
                {
                    Debug.Log("タイプがおかしいです");
                }
            }
        }
        else
        {
            Debug.Log("値が設定されていません::" + key_);
        }
        return resObj;
    }

    /// <summary>
    /// 音データ（複数）取得
    /// </summary>
    /// <param name="audioName_"></param>
    /// <returns></returns>
    public AudioClip[] GetAudioClip(
                    string[] audioName_, SIZE size)
    {
        AudioClip[] resAudio = new AudioClip[audioName_.Length];
        for (int i = 0; i < audioName_.Length; i++)
        {
            resAudio[i] = GetAudioClip(audioName_[i], size);
        }
        return resAudio;
    }
    /// <summary>
    /// 音データ（複数）取得
    /// </summary>
    /// <param name="audioName_"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public AudioClip[] GetAudioClip(
        string[] audioName_, SIZE[] size)
    {
        AudioClip[] resAudio = new AudioClip[audioName_.Length];
        for (int i = 0; i < audioName_.Length; i++)
        {
            // A null size array means SIZE.MAX, the bare name, for every element.
            var size_ = size == null ? SIZE.MAX : size[i];
            resAudio[i] = GetAudioClip(audioName_[i], size_);
        }
        return resAudio;
    }

    /// <summary>
    /// スプライトネーム取得
    /// </summary>
    /// <param name="spriteName_"></param>
    /// <param name="num_"></param>
    /// <returns></returns>
    public string GetSpriteName(
                    string spriteName_, SIZE size_, int num_ = 0)
    {
        string resObj = spriteName_;
        if (size_ != SIZE.MAX)
        {
            resObj += GetSize(size_);
        }

        if (num_ != 0)
        {
            resObj += GetNum(num_);
        }


        // Stays empty when the key is missing, still null, or holds a non-string value.
        string key_ = string.Empty;
        //キーにがある場合
        if (LoadResouce.ContainsKey(resObj))
        {
            if (LoadResouce[resObj] != null)
            {
                if (LoadResouce[resObj].GetType() == typeof(string))
                {
                    key_ = LoadResouce[resObj] as string;
                }
                else
                {
                    Debug.Log("タイプがおかしいです");
                }
            }
        }
        else
        {
            Debug.Log("値が設定されていません::" + resObj);
        }
        return key_;
    }

    public string[] GetSpriteName(
                string[] spriteName_, SIZE size_, int[] num_ = null)
    {
        string[] resObj = new string[spriteName_.Length];
        for (int i = 0; i < spriteName_.Length; i++)
        {
            int num = num_ == null ? 0 : num_[i];
            resObj[i] = GetSpriteName(spriteName_[i], size_, num);
        }
        return resObj;
    }

    /// <summary>
    /// ダイアログキーボード等でdicを初期化する前に、全て解放する
    /// </summary>
    public void ResetDic()
    {
        Debug_Dic();

        // A running pass is stopped and its handle cleared before the registry is emptied, so
        // GetLoadEnd reports true and LoadStart can start afresh.
        if (!GetLoadEnd())
        {
            //画像読み込み中に初期化された場合
            StopCoroutine(loadResCoroutine);
            loadResCoroutine = null;
        }
        LoadResouce.Clear();

    }

    /// <summary>
    /// デバック用Dictionaryの表示
    /// </summary>
    public void Debug_Dic()
    {
        Debug.Log("Debug_Dic");
        // Logs every entry with its value's ToString, or "null" for entries still awaiting
        // download.
        foreach (var p in LoadResouce)
        {
            if (p.Value == null)
            {
                Debug.Log("名前::" + p.Key + "::オブジェクト名::" + "null");
            }
            else
            {
                Debug.Log("名前::" + p.Key + "::オブジェクト名::" + p.Value.ToString());
            }

        }
    }
}
