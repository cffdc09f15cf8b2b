/*
 * Holds constant string keys, named as preference keys for ids, sound and social settings, plus a
 * debug base URL key.
 */
using UnityEngine;

/// <summary>
/// 定数的なものを持たせる
/// </summary>
public class ConstData : MonoBehaviour
{
    public const string PrefsUUID = "uuid";
    public const string PrefsMID = "mid";
    public const string PrefsSe = "se";
    public const string PrefsBgm = "bgm";
    public const string PrefsVoice = "voice";
    public const string PrefsSOCIAL = "soci";

    //debug
    public const string PrefsDebugBaseUrl = "baseurl";
}
