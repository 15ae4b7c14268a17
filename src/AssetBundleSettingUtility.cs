/*
 * Reads and writes asset bundle settings as XML in two shapes. A list file is rooted at
 * AssetBundleLists and holds one AssetBundle element per bundle; a batch config is rooted at
 * AssetBundleConfigData and holds export and upload options plus Name entries that point to list
 * files. Element and attribute names come from the enum members' ToString, so renaming a member
 * changes the file format. LoadXMLFile tries the list shape first and falls back to
 * LoadConfigXMLFile, which resolves relative paths against the config file and reads each
 * referenced list file through the same GetBundleSetting helper.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// アセットバンドルリスト 接続ユーティリティ
/// AssetBundleSetting：管理リスト
/// UnityEditor内でXMLを取り扱う
/// アセットバンドルエディタ同士の簡易版使用バージョン差異を一致させるために
/// ここで定義されたデータのみを取り扱う
/// </summary>
public class AssetBundleSettingUtility
{
    //---------------------------------------------------
    //	enum定義
    //---------------------------------------------------
    /// <summary>
    ///  XMLの構成Element
    /// </summary>
    enum ElementName
    {
        AssetBundle,    // AssetBundleの定義
        ExportPath,     // バンドル出力先
        ExportTarget,   // 出力ターゲット
        UploadSetting,  // アップロード先
		SettingFile,	// 設定ファイル（パス）

        /// <summary>
        /// Read only by GetExtraFlag, and only from batch config files.
        /// </summary>
        ExtraSetting
    };

    /// <summary>
    ///  ターゲット別オプション
    /// </summary>
    enum ExtraSetting
    {
        /// <summary>
        /// Member order sets the extraFlag indices, from DXT at 0 through Low at 5; End only bounds
        /// the read loop.
        /// </summary>
        DXT,
        ATC,
        PVR,
		OTHER,
		High,
		Low,


        End
    };

    /// <summary>
    ///  出力ターゲット
    /// </summary>
    enum BuildTargetName
    {
        /// <summary>
        /// Member order sets the meaning of exportTargetFlag indices (0 WebPlayer, 1 iOS, 2
        /// Android, 3 PC); End is the count and is never written as an attribute.
        /// </summary>
        WebPlayer,       // WebPlayerターゲット
        iOS,       // iOSターゲット
        Android,   // Androidターゲット
        PC,

        End
    };


    /// <summary>
    /// ノード構成Element
    /// </summary>
    enum NodeName
    {
        /// <summary>
        /// Name serves as the child tag for bundle names and also for list-file names inside
        /// SettingFile.
        /// </summary>
        Name,           // 設定ファイル名
        ObjectPath,     // オブジェクトのパス
		Version,		// バンドルバージョン
		/// <summary>
		/// Written as an attribute on each ObjectPath element, not as an element of its own.
		/// </summary>
		noConvert,		// VGAへのコンバート制限フラグ
    };

    /// <summary>
    ///  アップロード状態
    /// </summary>
    enum UploadState
    { 
        AutoUpload, 
    };

    //---------------------------------------------------
    //	フィールド
    //---------------------------------------------------
    private readonly string xmlRoot = "AssetBundleLists";   // XMLルートの名前
    private readonly string configXmlRoot = "AssetBundleConfigData";   // XMLルートの名前
    //---------------------------------------------------
    //	関数
    //---------------------------------------------------
    
    //--------------------------------------------------------------------------
    /// <summary>
    ///  XMLファイルを保存
    /// </summary>
    public bool SaveXMLFile(string XmlFile, List<AssetBundleSetting> settings, string exportPath, bool[] exportTargetFlag, bool[] extraFlag , ResourceUploadSetting uploadState, bool forBatch)
    {
        XmlDocument xmlDoc = new XmlDocument();

        // 宣言文を出力する
        XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);

        // ルートを作成
        XmlElement root = null;
        // The root name decides how LoadXMLFile treats the file later: a config root makes it fall
        // back to LoadConfigXMLFile.
        if (forBatch) {
            root = xmlDoc.CreateElement(configXmlRoot);
        } else {
            root = xmlDoc.CreateElement(xmlRoot);
        }
        xmlDoc.AppendChild(xmldecl);
        xmlDoc.AppendChild(root);

        // バンドル出力先
        XmlElement xPath = null;
        xPath = xmlDoc.CreateElement(ElementName.ExportPath.ToString());
        xPath.InnerText = exportPath;
        root.AppendChild(xPath);

        // ターゲットの出力判定
        XmlElement xTarget = null;
        xTarget = xmlDoc.CreateElement(ElementName.ExportTarget.ToString());
        // Loops over every target up to End, matching what GetTargetFlag reads back.
        for (int i = 0; i < (int)BuildTargetName.End; i++) {
            // Stops early when the array is shorter than the target count, so missing flags are
            // simply not written.
            if (exportTargetFlag.Length <= i) {
                break;
            }
            xTarget.SetAttribute(((BuildTargetName)i).ToString(), exportTargetFlag[i].ToString());
        }
        root.AppendChild(xTarget);

        // アップロード設定
        XmlElement xUpSetting = null;
        xUpSetting = xmlDoc.CreateElement(ElementName.UploadSetting.ToString());
        // Stored as "True" or "False" by bool.ToString, which is the form bool.Parse in
        // GetUploadSetting expects.
        xUpSetting.SetAttribute(UploadState.AutoUpload.ToString(), uploadState.autoUpload.ToString());
        xUpSetting.InnerText = uploadState.uploadPath;
        root.AppendChild(xUpSetting);

        // 一括出力時の設定ファイルリスト
        if (forBatch) {
            // Holds a single Name child with a fixed file name; the loader resolves each such name
            // relative to the config file's location.
            XmlElement xFile= xmlDoc.CreateElement(ElementName.SettingFile.ToString());
			XmlElement xElementChild = null;
			xElementChild = xmlDoc.CreateElement(NodeName.Name.ToString());
			xElementChild.InnerText = "dummy.xml";
			xFile.AppendChild(xElementChild);

            root.AppendChild(xFile);
            
        //----------- 各アセットバンドルの設定 ファイル出力時には保存しない
        } else {
            XmlElement xElement = null;
            XmlElement xElementChild = null;
            // アセットバンドル分繰り返し
            foreach (var item in settings)
            {
                xElement = xmlDoc.CreateElement(ElementName.AssetBundle.ToString());     // アセットバンドル
                xElementChild = xmlDoc.CreateElement(NodeName.Name.ToString());
                xElementChild.InnerText = item.assetBundleName;
                xElement.AppendChild(xElementChild);
				xElementChild = xmlDoc.CreateElement(NodeName.Version.ToString());
				// float.ToString here and float.Parse in GetBundleSetting both use the current
				// culture.
				xElementChild.InnerText = item.versionInfo.ToString();
				xElement.AppendChild(xElementChild);

                // オブジェクト分繰り返し
				int i = 0;
                bool flag;
                foreach (string path in item.unityObjectPath)
                {
                    // noTexAutoConvert is read in step with the paths, so it needs at least as
                    // many entries as unityObjectPath.
                    flag = item.noTexAutoConvert[i++];
					xElementChild = xmlDoc.CreateElement(NodeName.ObjectPath.ToString());
					xElementChild.InnerText = path;
					xElementChild.SetAttribute (NodeName.noConvert.ToString (), flag.ToString ());
                    xElement.AppendChild(xElementChild);
                }
                // The objects themselves are not serialised; only their count is recorded, and the
                // loader restores one null placeholder per path.
                xElement.SetAttribute("object", item.unityObject.Count.ToString());
                root.AppendChild(xElement);
            }

            root.SetAttribute("listsize", settings.Count.ToString());
        }

        // Save errors surface as exceptions; otherwise the method reports true.
        xmlDoc.Save(XmlFile);

        return true;
    }


    //--------------------------------------------------------------------------
    /// <summary>
    ///  可搬性モードの出力パスを取得する
    /// </summary>
    void GetExportPath(XmlDocument readDoc, string rootPath, ref string exportPath)
    {
        XmlNodeList xList;
        // rootPath is an absolute XPath prefix such as "/AssetBundleLists/", so only direct
        // children of the root match and only the first match is used; exportPath keeps its
        // incoming value when the element is absent.
        xList = readDoc.SelectNodes(rootPath + ElementName.ExportPath.ToString());
        if (xList.Count != 0) {
            exportPath = xList[0].InnerText;
        }
    }


    //--------------------------------------------------------------------------
    /// <summary>
    ///  可搬性モードのターゲット状態を取得する
    /// </summary>
    void GetTargetFlag(XmlDocument readDoc, string rootPath, ref bool[] exportTargetFlag)
    {
        XmlNodeList xList;

        xList = readDoc.SelectNodes(rootPath + ElementName.ExportTarget.ToString());
        if (xList.Count != 0) {
            // ターゲットの設定状態
            XmlElement xElement = (XmlElement)xList.Item(0);
            for (int i = 0; i < (int)BuildTargetName.End; i++) {
                if (exportTargetFlag.Length <= i) {
                    break;
                }
                // GetAttribute returns an empty string for a missing attribute, which leaves that
                // flag at its current value; any value present must parse as True or False
                // (case-insensitive), or bool.Parse throws.
                string str = xElement.GetAttribute(((BuildTargetName)i).ToString());
                if (str != string.Empty) {
                    exportTargetFlag[i] = bool.Parse(xElement.GetAttribute(((BuildTargetName)i).ToString()));
                }

            }
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    ///  可搬性モードターゲット別オプション状態を取得する
    /// </summary>
    void GetExtraFlag(XmlDocument readDoc, string rootPath, ref bool[] exportTargetFlag)
    {
        XmlNodeList xList;

        xList = readDoc.SelectNodes(rootPath + ElementName.ExtraSetting.ToString());
        if (xList.Count != 0) {
            // ターゲットの設定状態
            XmlElement xElement = (XmlElement)xList.Item(0);
            // Follows the same rules as GetTargetFlag, but indexes by ExtraSetting order.
            for (int i = 0; i < (int)ExtraSetting.End; i++)
            {
                if (exportTargetFlag.Length <= i)
                {
                    break;
                }
                string str = xElement.GetAttribute(((ExtraSetting)i).ToString());
                if (str != string.Empty)
                {
                    exportTargetFlag[i] = bool.Parse(str);
                }

            }
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    ///  Aアップロード設定を取得する
    /// </summary>
    void GetUploadSetting(XmlDocument readDoc, string rootPath, ref ResourceUploadSetting uploadState)
    {
        XmlNodeList xList;

        xList = readDoc.SelectNodes(rootPath + ElementName.UploadSetting.ToString());
        if (xList.Count != 0) {
            XmlElement xElement = (XmlElement)xList.Item(0);
            // The AutoUpload attribute must be present and hold a boolean; bool.Parse throws on an
            // empty or any other value.
            uploadState.autoUpload = bool.Parse(xElement.GetAttribute(UploadState.AutoUpload.ToString()));
            uploadState.uploadPath = xElement.InnerText;
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    ///  アセットバンドル設定一覧を取得する
    /// </summary>
    void GetBundleSetting(XmlDocument readDoc, string rootPath, ref List<AssetBundleSetting> settings)
    {
		XmlNodeList xList;
        AssetBundleSetting st;
        // Results are appended to settings without clearing it, which is how LoadConfigXMLFile
        // collects bundles from several list files into one list.
        xList = readDoc.SelectNodes(rootPath + ElementName.AssetBundle.ToString());     // バンドル要素

        for (int i = 0; i < xList.Count; i++)
        {
            st = new AssetBundleSetting();
            // A bundle element without children still produces an entry, with the default name and
            // empty lists.
            if (xList[i].HasChildNodes)
            {
                for (int j = 0; j < xList[i].ChildNodes.Count; j++)
                {
                    // Children with any other tag name are ignored.
                    if (xList[i].ChildNodes[j].Name.CompareTo(NodeName.Name.ToString()) == 0)
                    {
                        st.assetBundleName = xList[i].ChildNodes[j].InnerText;
                    }
                    else if (xList[i].ChildNodes[j].Name.CompareTo(NodeName.ObjectPath.ToString()) == 0)
                    {
                        st.unityObjectPath.Add(xList[i].ChildNodes[j].InnerText);
                        // A null object placeholder and a flag are added with every path to keep
                        // the three lists parallel; a missing noConvert attribute counts as false.
                        st.unityObject.Add(null);
						XmlElement xe = (XmlElement)xList [i].ChildNodes [j];
						string str = xe.GetAttribute (NodeName.noConvert.ToString());
						st.noTexAutoConvert.Add (str.Length > 0 ? bool.Parse(str) : false);
                    }
					else if (xList[i].ChildNodes[j].Name.CompareTo(NodeName.Version.ToString()) == 0)
					{
						st.versionInfo = float.Parse(xList[i].ChildNodes[j].InnerText);
					}
                }
            }

            settings.Add(st);
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    ///  XMLファイルを読み込む
    /// </summary>
    public bool LoadXMLFile(string XmlFile, ref List<AssetBundleSetting> settings, ref string exportPath, ref bool[] exportTargetFlag, ref bool[] extraFlag,ref ResourceUploadSetting uploadState)
    {

        XmlDocument xmlDoc = new XmlDocument();
        // Disabling the resolver stops the parser from fetching external resources, such as DTDs,
        // that the file refers to.
        xmlDoc.XmlResolver = null;

        string rootPath = "/" + xmlRoot + "/";
        xmlDoc.Load(XmlFile);

        XmlNodeList xList;
        // A relative XPath from the document node matches only a root element named
        // AssetBundleLists; any other root, including the config root, yields null.
        xList = xmlDoc.SelectNodes(xmlRoot);
        XmlElement root = (XmlElement)xList.Item(0);
        // ルート要素が無い場合は、可搬性モードソースの場合
        if (root == null) {
            // Batch config files are handed off entirely, so only this path fills extraFlag, which
            // the list branch leaves untouched.
            return LoadConfigXMLFile(XmlFile, ref settings, ref exportPath, ref exportTargetFlag, ref extraFlag, ref uploadState);
        }
        
        // 出力ファイルパス
        GetExportPath(xmlDoc, rootPath, ref exportPath);

        // ターゲットの設定状態
        GetTargetFlag(xmlDoc, rootPath, ref exportTargetFlag);

        // アップロード状態
        GetUploadSetting(xmlDoc, rootPath, ref uploadState);

        // 各バンドル状態
        GetBundleSetting(xmlDoc, rootPath, ref settings);

        return true;
    }



    //--------------------------------------------------------------------------
    /// <summary>
    ///  XMLファイルを読み込む
    /// </summary>
    public bool LoadConfigXMLFile(string XmlFile, ref List<AssetBundleSetting> settings, ref string exportPath, ref bool[] exportTargetFlag,ref bool[] extraFlag, ref ResourceUploadSetting uploadState)
    {

        // System.Uri needs an absolute path or URI here; it becomes the base for resolving the
        // relative paths below.
        System.Uri currUrl = new System.Uri(XmlFile);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        string rootPath = "/" + configXmlRoot + "/";

        xmlDoc.Load(XmlFile);

        // 出力ファイルパス
        GetExportPath(xmlDoc, rootPath, ref exportPath);
        // Relative export paths are taken relative to the config file: a config at
        // C:/proj/cfg/batch.xml with ExportPath "../out" gives C:\proj\out.
        if (!System.IO.Path.IsPathRooted(exportPath)) {
            System.Uri localUrl = new System.Uri(currUrl, exportPath);
            exportPath = localUrl.LocalPath;
        }

        // ターゲットの設定状態
        GetTargetFlag(xmlDoc, rootPath,ref exportTargetFlag);
        GetExtraFlag(xmlDoc, rootPath, ref extraFlag);

        // アップロード状態
        GetUploadSetting(xmlDoc, rootPath,ref uploadState);

        // 各バンドル状態
        List<string> fileNames = new List<string>();
        XmlNodeList xList;
        xList = xmlDoc.SelectNodes(rootPath + ElementName.SettingFile.ToString());
        // Only Name children of the first SettingFile element are collected, in document order.
        if (xList.Count > 0 && xList[0].HasChildNodes) {
            XmlNodeList xSubList = xList[0].ChildNodes;
            for (int i = 0; i < xSubList.Count; i++)
            {
                if (xSubList[i].Name.CompareTo(NodeName.Name.ToString()) == 0) {
                    fileNames.Add(xSubList[i].InnerText);
                }
            }
        }
        
        foreach (string str in fileNames) {

            // Each listed file name is resolved against the config file's location, the same way
            // as the export path.
            System.Uri localUrl = new System.Uri(currUrl, str);
            if (!System.IO.File.Exists(localUrl.LocalPath)) {
                // A missing list file stops the load with false, but bundles already appended from
                // earlier files remain in settings.
                return false;
            }

            XmlDocument localDoc = new XmlDocument();
            localDoc.XmlResolver = null;
			// List files are parsed with the AssetBundleLists root, so a referenced file with any
			// other root adds no bundles.
			string localRootPath = "/" + xmlRoot + "/";
            localDoc.Load(localUrl.LocalPath);
			GetBundleSetting(localDoc, localRootPath,ref settings);
            
        }

        return true;
    }
};
