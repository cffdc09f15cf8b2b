using UnityEngine;

/// <summary>
/// StreamingAssets から読み込んだ音データを受け取る.
/// </summary>
public delegate void StreamingAssetCallBack(string name, AudioClip clip);
