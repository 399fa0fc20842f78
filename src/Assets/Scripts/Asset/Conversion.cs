/*
 * Loads a legacy pose asset, scales it and saves it back under the same name, and cuts a path down
 * to its last slash-separated part.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Xml.Xsl;

public class Conversion
{
	public Conversion()
	{
	}
	
	public void PoseScale( string poseName, float scale )
	{
        Pose pose = FileIOManager.LoadAsset_Legacy<Pose>(poseName);
		
		if ( pose != null )
		{
			pose.scale( scale );
            FileIOManager.SaveAsset_Legacy<Pose>(pose, poseName);
		}
	}

    public string StripPath(string file)
    {
        // Only '/' is searched, so "a/b.xml" gives "b.xml", and a name without '/' comes back
        // unchanged.
        int lastindexvalue = file.LastIndexOf("/"[0]);
        string res = file;
        if (lastindexvalue >= 0)
        {
            int firstcharindex = lastindexvalue + 1;
            res = file.Substring(firstcharindex, file.Length - firstcharindex);
            Debug.Log(res);
        }
        return res;
    }
	
	public void Exec()
	{
    }
}
