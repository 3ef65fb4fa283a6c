/*
 * Plain data holder for one resource package entry, filled by Version.Decode and written out by
 * Version.Encode.
 */
using UnityEngine;

namespace Framework
{
    public class ResVersion
    {
        public string version;
        public string url;
        public string md5;
        public long size;
        public bool forceUpdate;
    }
}
