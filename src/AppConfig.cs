/*
 * Keeps configuration settings as an XML tree read from a file, and offers typed reads and writes
 * of its child values. The file path comes from the constructor or, when that is empty, from
 * Security.AppEnv.ConfigFile on first use. Settings loads the file the first time it is read and
 * falls back to an empty "Config" node, and the read and save methods go through it. SetString
 * writes the whole tree back to the file after each change. Two shared instances exist: DefConfig
 * uses the default path, and Languages takes its path from DefConfig's "LanguagesPath" value.
 */
using LorveRel.Security;

namespace LorveRel
{
        ///<remarks>
        /// class AppConfig
        /// </remarks>
        public class AppConfig
        {
            private string _ConfigFile = Security.AppEnv.ConfigFile;
            private snXmlNode _Settings = null;
            private static AppConfig _DefConfig = null;
            private static AppConfig _Languages = null;
            public AppConfig(string pcConfigFilePath)
            {
                // An empty path is kept as is here and resolved later by FileName.
                _ConfigFile = pcConfigFilePath;
            }
            /// <summary>
            /// Leaves _Settings as it is when the file text is empty; Settings then starts from an
            /// empty node, which SetString can fill and save.
            /// </summary>
            private void LoadSetting()
            {
                string lvSetting = FileFuns.ReadFileAsString(FileName);
                if (lvSetting != "")
                {
                    this._Settings = snXmlNode.ParseGenericXml(lvSetting);
                }
            }

            public bool ReadBool(string pcConfigId)
            {
                // The stored text is converted by UtilStr.StrToBool, so a missing setting yields
                // whatever that conversion gives for GetChildValue's result.
                return UtilStr.StrToBool(this.ReadString(pcConfigId));
            }


            public int ReadInt(string pcConfigId)
            {
                return Utils.ValI(this.ReadString(pcConfigId));
            }


            public decimal ReadDouble(string pcConfigId)
            {
                return Utils.ValD(this.ReadString(pcConfigId));
            }


            public string ReadString(string pcConfigId)
            {
                return this.Settings.GetChildValue(pcConfigId);
            }

            public snXmlNode ReadNode(string pcConfigID)
            {
                return this.Settings.GetChildNode(pcConfigID);
            }

            /// <summary>
            /// Unlike the one-argument overload, null and empty both count as missing; e.g.
            /// ReadString("Port", "80") gives "80" when the node holds "".
            /// </summary>
            public string ReadString(string pcConfigId, string DefaultValue)
            {
                string result = this.Settings.GetChildValue(pcConfigId);
                if (string.IsNullOrEmpty(result))
                {
                    result = DefaultValue;
                }
                return result;
            }

            public void SaveSetting()
            {
                FileFuns.WriteStringToFile(this.Settings.ToAllXmlString(), FileName);
            }
            /// <summary>
            /// Each call saves the whole tree, so setting three values writes the file three times.
            /// </summary>
            public void SetString(string pcConfigId, string pcValue)
            {
                this.Settings.SetChildValue(pcConfigId, pcValue);
                this.SaveSetting();
            }
            /// <summary>
            /// Non-empty text replaces the tree; empty text reloads it from the file. The tree is
            /// saved in both cases, so the file ends up holding exactly its XML.
            /// </summary>
            public void ResetSetting(string pcString)
            {
                if (pcString != "")
                {
                    _Settings = snXmlNode.ParseGenericXml(pcString);
                   
                }
                else
                {
                    LoadSetting();
                }
                SaveSetting();
          
            }
            public void RelandConfig(string pcPath)
            {
                LoadSetting();
            }

            /// <summary>
            /// The path is resolved lazily and then kept, so an instance built with "" (as
            /// DefConfig is) uses Security.AppEnv.ConfigFile from then on.
            /// </summary>
            private string FileName
            {
                get
                {
                    if (_ConfigFile == "")
                    {
                        _ConfigFile = Security.AppEnv.ConfigFile;
                    }
                    return _ConfigFile;
                }
            }
            public snXmlNode Settings
            {
                get
                {
                    if (this._Settings == null)
                    {
                        this.LoadSetting();
                    }
                    // Caching the fallback node means an empty file is not read again on later
                    // calls.
                    return this._Settings ?? (this._Settings = new snXmlNode("Config", ""));
                }
            }

            public static AppConfig DefConfig
            {
                get
                {
                    if (AppConfig._DefConfig == null)
                    {
                        // Created on first access with an empty path, so FileName supplies the
                        // default file.
                        AppConfig._DefConfig  = new AppConfig("");
                    }
                    return AppConfig._DefConfig;
                }
            }

            public static AppConfig Languages
            {
                get
                {
                    if (_Languages == null)
                    {
                        // LanguagesPath is read from DefConfig only once; later changes to that
                        // setting do not move the cached instance.
                        _Languages = new AppConfig( AppConfig.DefConfig.ReadString("LanguagesPath"));
                    }
                    return AppConfig._Languages;
                }
            }

        } 

}
