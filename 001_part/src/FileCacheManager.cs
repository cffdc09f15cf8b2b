/*
 * Caches downloaded files on disk under the device temporary path, mirroring each file's directory
 * below that root. PutCacheFile writes the bytes and, when given a modified time, stamps it as the
 * file's last-write time. GetCacheFile treats a file as current only if that time matches the
 * requested one, or if no time is requested. While scanning, it deletes expired or mismatched
 * files in that directory and reads a hit through the Connect component on the "Singleton" object.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text.RegularExpressions;

public class FileCacheManager : MonoBehaviour
{
    // キャッシュパスを取得
    static string getCachPath(string dir)
    {
        // キャッシュパスを取得
        var cachePath = Platform.GetDeviceTemporaryPath();

        // 格納パス
        var filePath = cachePath + "/" + dir + "/";

        // 重複スラッシュを除去
        filePath = Regex.Replace(filePath, "/+", "/");
        // The directory is created on first use so the listing and the write have a place to work.
        if (!Directory.Exists(filePath)) {
            Directory.CreateDirectory(filePath);
        }

        return filePath;
    }

    // キャッシュファイルを取得
    public static ConnectContainer GetCacheFile(string filePath, long modified = 0, long expire = 2 * 24 * 60 * 60)
    {
        // ファイルパス
        string fileName = Platform.basename(filePath);

        // キャッシュパス
        var dir = Platform.dirname(filePath);
        var dirPath = getCachPath(dir);
        
        // 読み込むデータのパス
        string path = dirPath + fileName;

        //キャッシュファイルをすべて取得
        string[] files = Directory.GetFiles(dirPath);

        //現在のunixtimeを取得
        long now = Platform.ToUnixTime(DateTime.Now);

        bool matchData = false;
        foreach (string file in files)
        {
            //更新日時を取得
            DateTime lastWrite = File.GetLastWriteTime(file);
            // キャッシュファイルの更新時間unixtime
            var cacheModified = Platform.ToUnixTime(lastWrite);
            // 古すぎるやつは破棄
            if (expire != 0 && cacheModified < now - expire) {
                // With the default expiry of 2*24*60*60 = 172800 seconds, a file last written
                // three days ago is deleted; expire 0 keeps everything.
                File.Delete(file);
                continue;

            } else if (file == path) {
                // 読み込めればok
                if (modified == 0 || cacheModified == modified) {
                    // modified 0 accepts any cached copy; otherwise the last-write time must equal
                    // it exactly, and a mismatch deletes the stale file.
                    matchData = true;

                } else {
                    File.Delete(file);
                    continue;
                }
            }

        }

        if (matchData) {
            Connect connectCS = GameObject.Find("Singleton").GetComponentInChildren<Connect>();
            ConnectContainer userData = connectCS.LoadUrlFile("file://" + path, false);
            return userData;
        }
        
        // なかった
        return null;
    }
    
    // キャッシュファイルを書き出し
    public static void PutCacheFile(string filePath, byte[] data, long modified = 0)
    {
        // ファイルパス
        string fileName = Platform.basename(filePath);
        var dir = Platform.dirname(filePath);
        var dirPath = getCachPath(dir);
        var path = dirPath + fileName;

        // 上書きモードで書き込み
        FileStream fs = new FileStream(path,System.IO.FileMode.Create);
        fs.Write(data, 0, data.Length);
        fs.Close();
        
        // 保存日時
        if (modified != 0) {
            DateTime ModifiedTime = Platform.FromUnixTime(modified);
            // Stamping the last-write time lets a later GetCacheFile with the same modified value
            // find a match.
            File.SetLastWriteTime(path, ModifiedTime);
        }
    }
}
