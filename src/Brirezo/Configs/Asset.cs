/*
 * Holds fixed asset bundle settings: the texture size limit, bundle source and output paths, load
 * paths, source selector values and per-platform directory names. The constructor assigns them
 * once and they are read-only afterwards. BUNDLE_INDEX_FILENAME is the only value computed on each
 * read, from the client version held by ConfigService.
 */
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Services;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Brirezo.Configs
{
    public class Asset : Config
    {
        //! テクスチャーの最大サイズ
        public readonly int MAX_TEXTURE_SIZE;

        //! ルートパス
        public readonly string BUNDLE_ROOT_PATH;

        //! rawファイルを格納するディレクトリの名前
        public readonly string BUNDLE_SOURCE_DIRECTORY;

        //! バンドル化対象から除外するディレクトリの名前
        public readonly string BUNDLE_EXCLUDE_DIRECTORY;

        //! 外部のバンドルの出力先
        public readonly string BUNDLE_EXTERNAL_OUTPUT_PATH;

        //! 内部のバンドルの出力先
        public readonly string BUNDLE_INTERNAL_OUTPUT_PATH;

        //! 外部のデータからロードする際のパス
        public readonly string BUNDLE_EXTERNAL_PATH;

        //! 内部のデータからロードする際のパス
        public readonly string BUNDLE_INTERNAL_PATH;

        //! 外部のバンドルからロードする値の指定
        public readonly int BUNDLE_FROM_EXTERNAL;
        //! 内部のバンドルからロードする値の指定
        public readonly int BUNDLE_FROM_INTERNAL;

        //! プラットフォームごとに生成されるディレクトリ名
        public readonly Dictionary<RuntimePlatform, string> BUNDLE_PLATFORM_DIRECTORY;

        public Asset()
        {
            // Upper bound in pixels for texture size, fixed at 2048.
            MAX_TEXTURE_SIZE = 2048;
            BUNDLE_ROOT_PATH = @"Assets/Bundles";
            BUNDLE_SOURCE_DIRECTORY = "Raw";
            BUNDLE_EXCLUDE_DIRECTORY = "Exclude";
            BUNDLE_EXTERNAL_OUTPUT_PATH = @"../bundles";
            // The internal output lives under Unity's StreamingAssets folder, while the external
            // output is a relative path.
            BUNDLE_INTERNAL_OUTPUT_PATH = Application.streamingAssetsPath + @"/Bundles";

            BUNDLE_EXTERNAL_PATH = @"sp/bundles";
            BUNDLE_INTERNAL_PATH = "Bundles";

            // BUNDLE_FROM_EXTERNAL is not assigned, so it keeps the int default 0 while the
            // internal selector is 1.
            BUNDLE_FROM_INTERNAL = 1;
            // Dictionary.Add throws on a duplicate key, so each platform may appear once. Editor
            // and player builds of the same OS share one directory name, and platforms not listed
            // have no entry.
            var dict = new Dictionary<RuntimePlatform, string>();
            dict.Add(RuntimePlatform.Android, "and");
            dict.Add(RuntimePlatform.IPhonePlayer, "ios");
            dict.Add(RuntimePlatform.OSXEditor, "osx");
            dict.Add(RuntimePlatform.OSXPlayer, "osx");
            dict.Add(RuntimePlatform.WindowsEditor, "win");
            dict.Add(RuntimePlatform.WindowsPlayer, "win");
            dict.Add(RuntimePlatform.OSXWebPlayer, "web");
            dict.Add(RuntimePlatform.WindowsWebPlayer, "web");
            BUNDLE_PLATFORM_DIRECTORY = dict;
        }

        public string BUNDLE_INDEX_FILENAME
        {
            // Rebuilt on every access, so a client version of "3.1.0" gives "index.3.1.0.bytes".
            get { return string.Format("index.{0}.bytes", ConfigService.instance.general.CLIENT_VERSION); }
        }
    }
}
