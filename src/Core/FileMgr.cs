/*
 * Replaces destpath with a copy of path, deleting it first because File.Copy without overwrite
 * throws if the target exists.
 */
using UnityEngine;
using Framework;
using System.IO;


namespace Core
{
public class FileMgr:MonoBehaviour {

        public static FileMgr Instance;

    	// Use this for initialization
    	void Start () {
            Instance = this;
    	}
    	
    	public void Copy (string path, string destpath) {
            File.Delete (destpath);


            File.Copy(path, destpath);
    	}
    }
}
