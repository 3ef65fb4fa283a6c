/*
 * Holds a version manifest: the app version, the resource and app URLs, the force-update flags and
 * a list of resource package entries. Decode fills these from a JSON object parsed with MiniJSON.
 * Encode writes them back under the same keys, including the "foreceVersion" spelling, so its
 * output can be read again by Decode. Decode appends to listResVersion and never clears it, so
 * decoding twice into one instance leaves entries from both calls. CompareVersion is a separate
 * static check that compares dotted version strings part by part as numbers.
 */
using UnityEngine;

namespace Framework
{
    public class Version
    {
        public string appUrl;
        public string version;
        public string resUrl;
        public string foreceVersion;
        public bool forceUpdate;
        public System.Collections.Generic.List<ResVersion> listResVersion = new System.Collections.Generic.List<ResVersion>();

        /// <summary>
        /// 是否大于等于目标版本
        /// </summary>
        public static bool CompareVersion(string version1, string version2) // Version1 >= Version2
        {
            // Compares the first two parts as integers and decides on the first that differs, then
            // returns whether the third part of version1 is at least that of version2; for example
            // "1.10.0" against "1.9.5" returns true at the second part because 10 > 9. Missing or
            // non-numeric parts count as 0, so "1.2" against "1.2.0" returns true, and any fourth
            // or later part is ignored. A null argument throws at Split.
            string[] parts1 = version1.Split('.');
            string[] parts2 = version2.Split('.');

            for (int i = 0; i < 2; ++i)
            {
                int num1 = GetVersionPart(parts1, i);
                int num2 = GetVersionPart(parts2, i);
                if (num1 > num2)
                {
                    return true;
                }
                else if (num1 < num2)
                {
                    return false;
                }
            }

            return GetVersionPart(parts1, 2) >= GetVersionPart(parts2, 2);
        }

        /// <summary>
        /// Returns 0 when the index is past the end or the text is not an integer, so "1.2.beta"
        /// reads its third part as 0.
        /// </summary>
        private static int GetVersionPart(string[] parts, int index)
        {
            int value;
            if (index < parts.Length && int.TryParse(parts[index], out value))
            {
                return value;
            }
            return 0;
        }

        public int resVersionCount
        {
            get
            {
                return listResVersion.Count;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to resVersionCount - 1.
        /// </summary>
        public ResVersion GetResVersion(int index)
        {
            return listResVersion[index];
        }

        /// <summary>
        /// 添加资源版本Item
        /// </summary>
        public void AddResVersion(ResVersion version)
        {
            listResVersion.Add(version);
        }

        /// <summary>
        /// Json字符串解码
        /// </summary>
        public void Decode(string args)
        {
            // The top level must be a JSON object, or the cast throws. The keys "version",
            // "resUrl" and "resVersions" are required, and a missing one throws
            // KeyNotFoundException. The other keys fall back to false or an empty string.
            System.Collections.Generic.Dictionary<string, object> dict = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(args);

            version = dict["version"].ToString();
            resUrl = dict["resUrl"].ToString();
            if (dict.ContainsKey("forceUpdate"))
            {
                // The cast needs a JSON boolean; a quoted "true" throws InvalidCastException.
                forceUpdate = (bool)dict["forceUpdate"];
            }
            else
            {
                forceUpdate = false;
            }

            if (dict.ContainsKey("foreceVersion"))
            {
                foreceVersion = dict["foreceVersion"] == null ? string.Empty : dict["foreceVersion"].ToString();
            }
            else
            {
                foreceVersion = string.Empty;
            }

            if (dict.ContainsKey("appUrl"))
            {
                appUrl = dict["appUrl"] == null ? string.Empty : dict["appUrl"].ToString();
            }
            else
            {
                appUrl = string.Empty;
            }

            // "resVersions" must be a JSON array whose elements are objects that each have
            // version, url, md5 and size.
            System.Collections.Generic.List<object> arrayResVersion = (System.Collections.Generic.List<object>)dict["resVersions"];

            int count = arrayResVersion.Count;
            for (int i = 0; i < count; ++i)
            {
                System.Collections.Generic.Dictionary<string, object> dictResVersion = (System.Collections.Generic.Dictionary<string, object>)arrayResVersion[i];
                ResVersion v = new ResVersion();
                v.version = dictResVersion["version"].ToString();
                v.url = dictResVersion["url"].ToString();
                v.md5 = dictResVersion["md5"].ToString();
                // Convert.ToInt64 accepts the number whether the parser produced a long or a
                // double.
                v.size = System.Convert.ToInt64(dictResVersion["size"]);

                if (dictResVersion.ContainsKey("forceUpdate"))
                {
                    v.forceUpdate = (bool)dictResVersion["forceUpdate"];
                }
                else
                {
                    v.forceUpdate = false;
                }
                // Appends to whatever the list already holds.
                listResVersion.Add(v);
            }
        }

        /// <summary>
        /// Json字符串编码
        /// </summary>
        public string Encode()
        {
            // Every key is always written, including false flags and null strings, which become
            // JSON null.
            System.Collections.Generic.Dictionary<string, object> dict = new System.Collections.Generic.Dictionary<string, object>();
            dict.Add("version", version);
            dict.Add("resUrl", resUrl);
            dict.Add("forceUpdate", forceUpdate);
            dict.Add("foreceVersion", foreceVersion);
            dict.Add("appUrl", appUrl);

            int count = listResVersion.Count;
            System.Collections.Generic.List<object> arrayResVersion = new System.Collections.Generic.List<object>();
            for (int i = 0; i < count; ++i)
            {
                ResVersion v = listResVersion[i];
                System.Collections.Generic.Dictionary<string, object> dictResVersion = new System.Collections.Generic.Dictionary<string, object>();
                dictResVersion.Add("version", v.version);
                dictResVersion.Add("url", v.url);
                dictResVersion.Add("md5", v.md5);
                dictResVersion.Add("size", v.size);
                dictResVersion.Add("forceUpdate", v.forceUpdate);
                arrayResVersion.Add(dictResVersion);
            }
            dict.Add("resVersions", arrayResVersion);
            return MiniJSON.Json.Serialize(dict);
        }
    }
}
