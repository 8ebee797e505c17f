/*
 * Supplies the byte and texture loaders used by the LWF library. Each loader tries three sources
 * in turn: an asset bundle at the URI plus an extension, a Resources asset at the bare URI, then
 * each folder in LWF_BUNDLE_PATHS with the lwf/ prefix removed. Bundle lookups run only in play
 * mode, and null is returned when every source misses.
 */
using System;
using UnityEngine;
using Brirezo.Services;
using Or.DI;

namespace Brirezo.Helpers
{
    /// <summary>
    /// LWF用のデータ・テクスチャローダー
    /// </summary>
    public class LWFBundleLoader
    {
        private const string LWF_BASE_PATH = "lwf/";
        /// <summary>
        /// Both loaders search these folders in this order, and the first folder that holds the
        /// file wins.
        /// </summary>
        private static readonly string[] LWF_BUNDLE_PATHS = 
        { 
            "Lwfdatas/UI/",                          // UI用LWF
            "Lwfdatas/Battle/",                      // バトル用LWF
            "LwfdatasBattlefield/BattleFieldCommon/", // バトルフィールド用LWF
        };
        
        /// <summary>
        /// LWFライブラリがLWFファイルを読み込む際のハンドラを提供する。
        /// 単一アセットと BundleAssetBackup フォルダからロードする。
        /// 後者の場合は、 LWF_BUNDLE_PATHS の記載も併せて更新すること。
        /// </summary>
        public static byte[] DataLoader (string uri)
        {
            TextAsset asset = null;
            string path = string.Format ("{0}.bytes", uri);

            // バンドルローダー拡張子 .bytes
            if (Application.isPlaying) {
                AssetLoadService assets = Container.Get<AssetLoadService> ();
                asset = assets.LoadBundleAsset<TextAsset> (path);
                if (null != asset) {
                    return asset.bytes;
                }
            }
            
            // 通常リソースローダー
            asset = UnityEngine.Resources.Load<TextAsset> (uri);
            // Resources.Load takes the URI without an extension, unlike the bundle lookups.
            if (null != asset) {
                return asset.bytes;
            }
            
            // BundleAssetBackup 以下を全部舐める
            string uriBundlePath = path.Remove(path.IndexOf(LWF_BASE_PATH),LWF_BASE_PATH.Length);
            // The extended path has its first lwf/ removed, so uri lwf/ui/menu becomes
            // ui/menu.bytes and is tried as Lwfdatas/UI/ui/menu.bytes, then in the next folders. A
            // uri without lwf/ makes that Remove throw, since IndexOf returns -1, and the removal
            // runs even outside play mode.
            if (Application.isPlaying) {
                AssetLoadService assets = Container.Get<AssetLoadService> ();
                foreach (string basePath in LWF_BUNDLE_PATHS) 
                {
                    string filePath = basePath + uriBundlePath;
                    asset = assets.LoadBundleAsset<TextAsset> (filePath);
                    if (null != asset) {
                        return asset.bytes;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// LWFライブラリがLWF内のテクスチャを読み込む為のハンドラを提供する。
        /// </summary>
        public static Texture2D TextureLoader (string uri)
        {
            Texture2D texture = null;
            string path = string.Format ("{0}.png", uri);
            if (Application.isPlaying) {
                AssetLoadService assets = Container.Get<AssetLoadService> ();
                texture = assets.LoadBundleAsset<Texture2D> (path);
                if (null != texture) {
                    return texture;
                }
            }

            texture = UnityEngine.Resources.Load<Texture2D> (uri);
            if (null != texture) {
                return texture;
            }

            // BundleAssetBackup 以下を全部舐める
            string uriBundlePath = path.Remove(path.IndexOf(LWF_BASE_PATH),LWF_BASE_PATH.Length);
            // This is the same fallback as in DataLoader, with .png in place of .bytes.
            if (Application.isPlaying) {
                AssetLoadService assets = Container.Get<AssetLoadService> ();
                foreach (string basePath in LWF_BUNDLE_PATHS) 
                {
                    string filePath = basePath + uriBundlePath;
                    texture = assets.LoadBundleAsset<Texture2D> (filePath);
                    if (null != texture) {
                        return texture;
                    }
                }
            }
            
            return null;
        }
    }
}
