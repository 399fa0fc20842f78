/*
 * Reads and writes game asset files under the Unity data folder. Most helpers take a relative
 * filename and prefix it with Application.dataPath plus "/". Text and XML go through the shared
 * static m_StringBuffer: writers fill it and then call WriteBufferToFile, and readers call
 * ReadFileToBuffer and then read it back, so each pair must run in that order. Structured assets
 * are ManifestData, saved either as indented XML through XmlSerializer or as bytes through
 * BinaryParser, with optional LZMA compression. Overloads taking "package:type:name" strings parse
 * them into AssetPath, which picks the file path and format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

using UnityEngine;
using SevenZip;
using SevenZip.Compression.LZMA;

public class FileIOManager {

    /// <summary>
    /// Shared staging text for the text and XML paths. ReadFileToBuffer sets it to null when a file
    /// is missing, while cleanBuffer resets it to empty, so callers test for null to tell "missing"
    /// from "empty file". Because it is static, each save assigns it just before writing rather
    /// than relying on an earlier value.
    /// </summary>
    public static string m_StringBuffer = string.Empty;

    // Save OR Write ( Args.Order Coherence )
    public static void SaveText( string text, string filename )
    {
        // The buffer must hold the text before WriteBufferToFile runs, because that method writes
        // whatever the field holds; clearing it afterwards stops the text leaking into a later
        // call.
        m_StringBuffer = text;
        WriteBufferToFile( filename );
        cleanBuffer();
    }

    public static string LoadText( string filename )
    {
        // Returns null when the file does not exist, since ReadFileToBuffer stores null in that
        // case.
        ReadFileToBuffer( filename );
        return m_StringBuffer;
    }

    public static void BackupAsset( string assetPath )
    {
        AssetPath path = new AssetPath( assetPath );
        // Always backs up the Xml form of the asset, whatever format the asset would otherwise
        // use.
        string filepath = AssetPath.ToFilePath( path.m_AssetPackage,  path.m_AssetType, path.m_AssetName, AssetFormat.Xml );
        Backup( filepath );
    }

    public static void Backup( string filename )
    {
        // Does nothing when the file is absent. For an existing "Pack/Maps/a.xml" it creates
        // "Pack/Maps/Backups/" under the data path if needed and copies the file to
        // "Pack/Maps/Backups/a.backup.xml".
        string platformCompliantfilename = Application.dataPath + "/" + filename;

        System.IO.FileInfo fileInfo = new System.IO.FileInfo( platformCompliantfilename ); 

        if ( fileInfo.Exists )
        {
            // The folder and the file name are split at the last '/' of the combined path.
            int lastindexvalue = platformCompliantfilename.LastIndexOf("/"[0]);
            string backupFolderPath = platformCompliantfilename.Substring(0,lastindexvalue) + "/Backups/";
            if ( !System.IO.Directory.Exists( backupFolderPath ) )
            {
                System.IO.Directory.CreateDirectory( backupFolderPath );
            }
            string filenameWithExt = platformCompliantfilename.Substring(lastindexvalue+1, platformCompliantfilename.Length-lastindexvalue-1);

            // Every ".xml" in the name becomes ".backup.xml", so "a.xml" becomes "a.backup.xml"; a
            // name without ".xml" keeps its name inside the Backups folder.
            filenameWithExt = filenameWithExt.Replace( ".xml", ".backup.xml" );

            bool overwrite = true;
            // Overwriting means each backup replaces the previous one, so only the latest earlier
            // version is kept.
            System.IO.File.Copy( platformCompliantfilename, backupFolderPath+filenameWithExt, overwrite );
        }
    }

    private static void CopyWithBackup( string sourceFilename, string targetFilename )
    {
        // The target is backed up before it is replaced. This happens even when the source turns
        // out to be missing and no copy follows.
        FileIOManager.Backup( targetFilename );

        string platformCompliantSource = Application.dataPath + "/" + sourceFilename;
        string platformCompliantTarget = Application.dataPath + "/" + targetFilename;

        System.IO.FileInfo fileInfo = new System.IO.FileInfo( platformCompliantSource ); 

        if ( fileInfo.Exists )
        {
            bool overwrite = true;
            System.IO.File.Copy( platformCompliantSource, platformCompliantTarget, overwrite );
        }
    }

    public static void CreateDirectoryForPath( string path )
    {
        // Takes a file path and creates its parent folder, including any missing intermediate
        // folders. The path is used as given, without the data-path prefix, so callers pass full
        // paths.
        string platformCompliantPath = Path.GetDirectoryName( path );
        if ( !Directory.Exists( platformCompliantPath ) )
        {
            Directory.CreateDirectory( platformCompliantPath );
        }
    }

    /// <summary>
    /// Map, Level and Prefab assets are exported as binary; every other type is copied as XML.
    /// </summary>
    public static bool TypeExportsAsManifestBinData( AssetType type )
    {
        switch (type)
        {
            case AssetType.Map:
            case AssetType.Level:
            case AssetType.Prefab:
                return true;
        }
        return false;
    }

    public static void ExportAsset( AssetPath path, string targetGameData )
    {
        // Only used by the XML copy branch below.
        string sourceFilepathXml = Application.dataPath + "/" + path.ToFilePath( AssetFormat.Xml );

        if ( TypeExportsAsManifestBinData( path.m_AssetType ) )
        {
            ManifestData binData = null;
            // Level and Prefab both load as LevelSave. A Map also gets AfterLoadingSetup with its
            // path string before it is serialized. If loading yields null, the export returns
            // without creating any target file.
            switch (path.m_AssetType) {
                case AssetType.Level:
                case AssetType.Prefab:
                    LevelSave levelData = LoadAssetResource<LevelSave>( path );
                    if ( levelData == null )
                        return;

                    binData = CommonSerializer.SaveField(levelData);
                break;
                case AssetType.Map:
                    Map mapData = LoadAssetResource<Map>( path );
                    if ( mapData == null )
                        return;
                    mapData.AfterLoadingSetup(path.ToString());
                    binData = CommonSerializer.SaveField(mapData);
                break;
            }
            BinaryParser bp = new BinaryParser();
            // The bytes go to the Bin-format path under targetGameData. FileMode.Create truncates
            // an existing file, so an empty or null result leaves a zero-length file.
            byte[] bytes = bp.Save( binData );
            // write to target
            string targetFilepathBin = targetGameData + "/" + path.ToFilePath( AssetFormat.Bin );
            FileIOManager.CreateDirectoryForPath(targetFilepathBin);
            FileStream fs = new FileStream(targetFilepathBin, FileMode.Create);
            if (bytes!= null && bytes.Length > 0)
            {
                fs.Write(bytes, 0, bytes.Length);
            }
            fs.Close();

            Debug.Log("Saved binary : " + targetFilepathBin);

        } else {

            // Non-binary types are copied byte for byte, overwriting any existing export.
            string targetFilepathXml = targetGameData + "/" + path.ToFilePath( AssetFormat.Xml );
            FileIOManager.CreateDirectoryForPath(targetFilepathXml);
            bool overwrite = true;
            System.IO.File.Copy( sourceFilepathXml, targetFilepathXml, overwrite );
        }
    }

    public static void CopyAssetWithBackup( AssetPath sourceAsset, AssetPath targetAsset )
    {
        // Each side uses its own AutoFormat. The file is copied as is, with no conversion between
        // formats.
        string sourceFilepath = sourceAsset.ToFilePath( sourceAsset.AutoFormat );
        string targetFilepath = targetAsset.ToFilePath( targetAsset.AutoFormat );
        CopyWithBackup( sourceFilepath, targetFilepath );
    }

    public static void SaveXML<T>( T obj, string filename )
    {
        // The existing file is copied to Backups first; WriteBufferToFile then deletes and
        // rewrites it.
        FileIOManager.Backup( filename );
        m_StringBuffer = SerializeObject<T>( obj );
        WriteBufferToFile( filename );
        cleanBuffer();
    }
    
    /// <summary>
    /// With compress set, the written file holds LZMAEncode output, headers included. The
    /// asset-level callers in this class pass false. FileMode.Create truncates an existing file and
    /// no backup is made.
    /// </summary>
    public static void SaveBin( ManifestData data, string filename, bool compress )
    {
        BinaryParser bp = new BinaryParser();
        byte[] bytes = bp.Save( data );

        if ( compress )
            bytes = LZMAEncode( bytes );

        string filepath = Application.dataPath + "/" + filename;
        FileStream fs = new FileStream(filepath, FileMode.Create);
        if (bytes!= null && bytes.Length > 0)
        {
            fs.Write(bytes, 0, bytes.Length);
        }
        fs.Close();
        Debug.Log("Wrote bin file "+filepath);
    }

    public static T LoadBin<T>( string filename ) where T : class
    {
        // Yields null when the file is missing or the deserialized object is not a T.
        ManifestData data = LoadBin( filename );
        T result = null;
        if ( data != null )
        {
            result = CommonSerializer.LoadResource( data ) as T;
        }
        return result;
    }

    public static ManifestData LoadBin( string filename )
    {
        BinaryParser bp = new BinaryParser();
        ManifestData result = null;
        string filepath = Application.dataPath + "/" + filename;
        // A missing file logs an error and returns null instead of throwing.
        if ( System.IO.File.Exists( filepath ) )
        {
            byte[] bytes = System.IO.File.ReadAllBytes( filepath );
            result = bp.Load( bytes );
        }
        else
        {
            Debug.LogError( "LoadBin Error : File does not exist " + filepath );
        }
        return result;
    }

    
    public static void SaveToString<T>( T obj, string filename )
    {
        // Writes the object's ToString text to the name with ".tostring" appended, with no backup.
        m_StringBuffer = obj.ToString();
        WriteBufferToFile( filename + ".tostring");
    }

    public static T LoadXML<T>( string filename )
    {
        // Only a missing file gives a null buffer. An existing empty file gives "", which still
        // goes to DeserializeObject, and XmlSerializer throws on input that is not valid XML.
        ReadFileToBuffer( filename );
        T result = default(T);
        if ( m_StringBuffer != null )
        {
            result = DeserializeObject<T>( m_StringBuffer );
            cleanBuffer();
        }
        else
        {
            Debug.LogWarning("FileIOManager.Load Error - File Does Not Exists : "+filename);
        }
        return result;
    }

    public static void SaveResource<T>(T resource, string filename) where T : ManifestResourceData
    {
        // Converts the resource to ManifestData first, so the XML on disk is the generic manifest
        // form. SaveXML backs up the previous file.
        ManifestData data = CommonSerializer.SaveField(resource);
        SaveXML<ManifestData>(data, filename);
    }

    // convenience XmlResourceFile handling
    public static T LoadResource<T>( string filename ) where T : ManifestResourceData
    {
        // The as-cast gives null when the loaded resource is not a T.
        ManifestData data = LoadXML<ManifestData>(filename);
        return CommonSerializer.LoadResource(data) as T;
    }

    public static void cleanBuffer()
    {
        m_StringBuffer = string.Empty;
    }

    public static string UTF8ByteArrayToString(byte[] characters)
    {       // in UTF8 format
        // GetString decodes every byte; a leading byte-order mark comes back as a character and is
        // not stripped.
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetString(characters);
    }

    public static byte[] StringToUTF8ByteArray(string pXmlString)
    {       // in UTF8 format
        // The resulting bytes carry no byte-order mark.
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetBytes(pXmlString);
    }

    public static string SerializeObject<T>( T obj )
    {
        // Writes indented XML whose declaration names UTF-8, then decodes the stream's bytes back
        // into a string.
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(typeof(T));
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.Encoding = System.Text.Encoding.UTF8;
        XmlWriter xmlTextWriter = XmlWriter.Create(memoryStream, settings );
        xs.Serialize(xmlTextWriter, obj);
        return UTF8ByteArrayToString(memoryStream.ToArray());
    }

    public static T DeserializeObject<T>(string xmlString)
    {
        XmlSerializer xs = new XmlSerializer(typeof(T));
        // The string is re-encoded as UTF-8 so the serializer reads bytes that match the UTF-8
        // declaration that SerializeObject writes.
        MemoryStream memoryStream = new MemoryStream( StringToUTF8ByteArray( xmlString ) );
        return (T)xs.Deserialize(memoryStream);
    }
    
    // meat of it
    public static void WriteBufferToFile( string fileName )
    {
        StreamWriter writer;

        // The old file is deleted and recreated rather than appended to. CreateText writes UTF-8
        // and throws when the folder does not exist; SaveText and SaveXML do not create folders. A
        // null buffer writes an empty file.
        string platformCompliantfilename = Application.dataPath + "/" + fileName;

        System.IO.FileInfo fileInfo = new System.IO.FileInfo( platformCompliantfilename ); 

        if ( fileInfo.Exists )
        {
            fileInfo.Delete();
        }

        writer = fileInfo.CreateText();

        writer.Write( m_StringBuffer );

        writer.Close();
        Debug.Log( "File written: " + Application.dataPath + "/" + fileName);
    }

    public static void ReadFileToBuffer( string fileName )
    {
        // On a missing file the buffer becomes null and an error is logged. Callers such as
        // LoadXML check for that null.
        string platformCompliantfilename = Application.dataPath + "/" + fileName;

        System.IO.FileInfo fileInfo = new System.IO.FileInfo( platformCompliantfilename ); 

        if ( fileInfo.Exists )
        {
            StreamReader reader = File.OpenText( platformCompliantfilename );
            m_StringBuffer = reader.ReadToEnd();
            reader.Close();
        }
        else {
            m_StringBuffer = null;
            Debug.LogError("File not found : "+platformCompliantfilename);
        }
    }

    public static bool Exists( string fileName )
    {
        string platformCompliantfilename = Application.dataPath + "/" + fileName;
        
        System.IO.FileInfo fileInfo = new System.IO.FileInfo( platformCompliantfilename ); 

        return fileInfo.Exists;
    }

    public static bool AssetExists( AssetPath path )
    {
        // Checks only the file for the asset's AutoFormat, so a file in another format counts as
        // absent. Invalid paths return false without touching the disk.
        if ( path.IsValid() )
        {
            return Exists( path.ToFilePath( path.AutoFormat ) );
        }
        return false;
    }
    
    public static bool AssetExists( string assetpath )
    {
        AssetPath path = new AssetPath( assetpath );
        return AssetExists( path );
    }


    // asset : path:type:name
    public static T LoadAsset<T>( string assetpath ) where T : ManifestSerializable
    {
        AssetPath path = new AssetPath( assetpath );
        if ( path.IsValid() )
        {
            Debug.LogError( "NOT IMPLEMENTED" );
        }
        else
        {
            Debug.LogError( "Legacy filepath detected : " + assetpath );
            return null;
        }
        return null;
    }

    // legacy : package:name
    public static T LoadAsset_Legacy<T>( AssetPath path )
    {
        // Uses AutoFormat for the path but always parses the file as XML.
        string filepath = AssetPath.ToFilePath( path.m_AssetPackage, path.m_AssetType, path.m_AssetName, path.AutoFormat );
        return LoadXML<T>( filepath );
    }

    // legacy : package:name
    public static T LoadAsset_Legacy<T>( string assetpath )
    {
        AssetPath path = new AssetPath( assetpath );
        return LoadAsset_Legacy<T>( path );
    }

    // PACK_NAME:TYPE_NAME:AssetName
    public static void SaveAsset_Legacy<T>( T obj, string assetpath )
    {
        // Always saves in Xml format, with a backup through SaveXML.
        AssetPath path = new AssetPath( assetpath );
        string filepath = AssetPath.ToFilePath( path.m_AssetPackage, path.m_AssetType, path.m_AssetName, AssetFormat.Xml );
        FileIOManager.SaveXML<T>( obj, filepath );
    }


    // legacy : package:name
    public static string LoadAssetText( AssetPath path )
    {
        // Invalid paths give an empty string. A valid path whose Raw file is missing gives null,
        // through LoadText.
        if ( path.IsValid() )
        {
            string filepath = AssetPath.ToFilePath( path.m_AssetPackage, path.m_AssetType, path.m_AssetName, AssetFormat.Raw );
            return LoadText( filepath );
        }
        return string.Empty;
    }

    // legacy : package:name
    public static string LoadAssetText( string assetpath )
    {
        AssetPath path = new AssetPath( assetpath );
        return LoadAssetText( path );
    }

    // PACK_NAME:TYPE_NAME:AssetName
    public static void SaveAssetText( string content, AssetPath path )
    {
        // Raw format, written with no backup and no validity check on the path.
        FileIOManager.SaveText( content, AssetPath.ToFilePath( path.m_AssetPackage, path.m_AssetType, path.m_AssetName, AssetFormat.Raw ) );
    }

    // PACK_NAME:TYPE_NAME:AssetName
    public static void SaveAssetText( string content, string assetpath )
    {
        AssetPath path = new AssetPath( assetpath );
        string filepath = AssetPath.ToFilePath( path.m_AssetPackage, path.m_AssetType, path.m_AssetName, AssetFormat.Raw );
        FileIOManager.SaveText( content, filepath );
    }

    public static void SaveDependencies( AssetPath depFilePath, string[] dependencies ) 
    {
        // Writes one asset path per line, each ended by Environment.NewLine. For example,
        // ["a:Map:x","b:Level:y"] becomes two lines, each with its own line break. An empty array
        // writes an empty file.
        StringBuilder builder = new StringBuilder();
        foreach ( string assetPathStr in dependencies )
        {
            builder.AppendLine(assetPathStr);
        }
        FileIOManager.SaveAssetText( builder.ToString(), depFilePath );
    }

    public static void SaveDependencies( AssetPath depFilePath, List<string> dependencies )
    {
        StringBuilder builder = new StringBuilder();
        foreach ( string assetPathStr in dependencies )
        {
            builder.AppendLine(assetPathStr);
        }
        FileIOManager.SaveAssetText( builder.ToString(), depFilePath );
    }

    public static T LoadAssetResource<T>( AssetPath path ) where T : ManifestResourceData
    {

        T result = null;
        // Gives null when the path is invalid, when loading yields no data, or when the resource
        // is not a T. AutoFormat decides whether XML or binary is read.
        if ( path.IsValid() )
        {
            ManifestData data = FileIOManager.LoadAssetManifestData( path.m_AssetPackage, path.m_AssetType, path.m_AssetName, path.AutoFormat, AssetLocation.FileSystem );
            result = data == null ? null : CommonSerializer.LoadResource( data ) as T;
        }
        else
        {
            Debug.LogError( "Legacy filepath detected : " + path.ToString() );
            return null;
        }
        return result;

    }


    public static T LoadAssetResource<T>( string assetpath ) where T : ManifestResourceData
    {
        AssetPath path = new AssetPath( assetpath );
        return FileIOManager.LoadAssetResource<T>( path );
    }

    // assetpath : pack:type:AssetName
    public static void SaveAssetResource( ManifestResourceData obj, string assetpath )
    {
        // An invalid path is ignored silently. Otherwise AutoFormat picks the XML save, which
        // makes a backup, or the uncompressed binary save.
        AssetPath path = new AssetPath( assetpath );
        if ( path.IsValid() )
        {
            ManifestData data = CommonSerializer.SaveField( obj );
            FileIOManager.SaveAssetManifestData( data, path.m_AssetPackage, path.m_AssetType, path.m_AssetName, path.AutoFormat );
        }
    }

    public static void SaveAssetBin( ManifestData data, string assetPath )
    {
        FileIOManager.SaveAssetBin( data, new AssetPath( assetPath ) );
    }

    public static void SaveAssetBin( ManifestData data, AssetPath assetPath )
    {
        // Forces Bin format and no compression, whatever the asset's AutoFormat is.
        string filepath = AssetPath.ToFilePath( assetPath.m_AssetPackage, assetPath.m_AssetType, assetPath.m_AssetName, AssetFormat.Bin );
        SaveBin( data, filepath, false );
    }

    public static ManifestData LoadAssetBin( string assetPath )
    {
        return FileIOManager.LoadAssetBin( new AssetPath( assetPath ) );
    }

    public static ManifestData LoadAssetBin( AssetPath assetPath )
    {
        string filepath = AssetPath.ToFilePath( assetPath.m_AssetPackage, assetPath.m_AssetType, assetPath.m_AssetName, AssetFormat.Bin );
        return LoadBin( filepath );
    }

    // Loads all Assets of type
    public static string[] GetDirectoryAssets( string packageName, AssetType type )
    {
        // The AssetPath is built only to read the AutoFormat for this type. Files are matched on
        // the type extension plus the format extension.
        string directory = AssetPath.GetTypeFolder( packageName, type );
        AssetPath path = new AssetPath(packageName, type, "y" );
        AssetFormat format = path.AutoFormat;
        string typeExtension = AssetPath.GetTypeExtension( type ) + AssetPath.GetFormatExtension( type, format );
        string[] filesWithExt = new string[0];

        string platCompliantdirectory = Application.dataPath + "/" + directory;

        if ( Directory.Exists( platCompliantdirectory ) )
        {
            // The search runs for the extension as written and in lowercase. Distinct drops a file
            // that both patterns return, which happens where file names ignore case.
            string[] typeCaseFiles = Directory.GetFiles(platCompliantdirectory, "*"+typeExtension);
            string[] lowerCaseFiles = Directory.GetFiles(platCompliantdirectory, "*" + typeExtension.ToLower());
            filesWithExt = Utils.ArrayConcat(typeCaseFiles, lowerCaseFiles).Distinct().ToArray();

            for ( int i = 0, n = filesWithExt.Length; i < n; ++i )
            {
                string filename = Path.GetFileName(filesWithExt[i]);
                // Keeps the extension-free name and prefixes package and type. In package "Core"
                // of type Map, the file "Forest" plus the extension becomes "Core:Map:Forest". The
                // lowercase extension has the same length, so the cut is the same for both
                // matches.
                filesWithExt[i] = packageName + ":" + type + ":" + filename.Substring( 0, filename.Length-typeExtension.Length );
            }
        }
        return filesWithExt;
    }

    public static string[] GetSubDirectories( string directoryPath )
    {
        // Returns only the folder names, not full paths. A missing folder gives an empty array.
        directoryPath = Application.dataPath + "/" + directoryPath;
        string[] filesPath = new string[0];

        if ( Directory.Exists( directoryPath ) )
        {
            filesPath = Directory.GetDirectories( directoryPath );
            for (int i=0,n=filesPath.Length;i<n;++i )
            {
                filesPath[i] = Path.GetFileName( filesPath[i] );
            }
        }
        return filesPath;
    }

    public static void SaveAssetManifestData( ManifestData data, string packageName, AssetType type, string assetName,  AssetFormat format )
    {
        string filepath = AssetPath.ToFilePath( packageName, type, assetName, format );
        // Raw and text types are refused here; they go through SaveAssetText. Xml saves with a
        // backup and Bin saves uncompressed.
        if ( AssetPath.IsRawData( type ) || AssetPath.IsText( type ) )
        {
            Debug.LogError( "Use specialized versions of this function instead of the templated one." );
            return;
        }
        switch ( format )
        {
            case AssetFormat.Xml:
            SaveXML<ManifestData>( data, filepath );
                break;
            case AssetFormat.Bin:
            SaveBin( data, filepath, false );
                break;
            case AssetFormat.CompressedBin:
            Debug.LogError("TODO : 7zip those mbd");
                break;
        }
    }

    public static ManifestData LoadAssetManifestData( string packageName, AssetType assetType, string assetName,  AssetFormat assetFormat, AssetLocation location = AssetLocation.FileSystem  )
    {
        ManifestData data = null;
        string filepath = AssetPath.ToFilePath( packageName, assetType, assetName, assetFormat );
        // Only the FileSystem location reads anything. Other locations, and any format without a
        // case below, return null.
        if ( location == AssetLocation.FileSystem )
        {
            if ( AssetPath.IsRawData( assetType ) || AssetPath.IsText( assetType ) )
            {
                Debug.LogError( "Use specialized versions of this function instead of the templated one." );
                return null;
            }
            switch ( assetFormat )
            {
                case AssetFormat.Xml:
                data = LoadXML<ManifestData>( filepath );
                    break;
                case AssetFormat.Bin:
                data = LoadBin( filepath );
                    break;
                case AssetFormat.CompressedBin:
                Debug.LogError("TODO : 7zip those mbd");
                    break;
            }
        }
        else if ( location == AssetLocation.Embedded )
        {
            Debug.LogError("Unsupported, not sure if actually will ? Point is basically WebPlayer support ?");
        }

        return data;
    }

    public static byte[] LZMAEncode( byte[] input )
    {

        SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();

        // The dictionary is 1 << 19 = 524,288 bytes. These values are applied to the encoder
        // through SetCoderProperties, pairing each property ID with the value at the same index.
        int dictionary = 1 << 19;
        int posStateBits = 2;
        int litContextBits = 3; // for normal files
        int litPosBits = 0;
        int algorithm = 2;
        int numFastBytes = 128;

        CoderPropID[] propIDs = 
		    { 
			    CoderPropID.DictionarySize, 
			    CoderPropID.PosStateBits, 
			    CoderPropID.LitContextBits, 
			    CoderPropID.LitPosBits, 
			    CoderPropID.Algorithm, 
			    CoderPropID.NumFastBytes, 
			};
        object[] properties = 
		    { 
			    dictionary, 
			    posStateBits, 
			    litContextBits, 
			    litPosBits, 
			    algorithm, 
			    numFastBytes
		    };

        encoder.SetCoderProperties(propIDs, properties );
        MemoryStream ms = new MemoryStream();
        ms.Write(input, 0, input.Length);
        ms.Flush();
        // The stream is rewound to the start so the encoder reads all of the input it was just
        // given; left at the end, it would encode nothing.
        ms.Position = 0;
        MemoryStream outStream = new MemoryStream();
        // The output begins with the coder properties, then 8 bytes of uncompressed length, low
        // byte first, then the compressed data. For 300 input bytes the length bytes are 2C 01 00
        // 00 00 00 00 00.
        encoder.WriteCoderProperties(outStream);
        Int64 fileSize = ms.Length;
        for (int i = 0; i < 8; i++)
            outStream.WriteByte((Byte)(fileSize >> (8 * i)));
        // Passing -1 for both sizes encodes the input stream until it ends.
        encoder.Code(ms, outStream, -1, -1, null);
        outStream.Flush();
        return outStream.ToArray();
    }

    public static byte[] Zip( byte[] data )
    {
        return null;
    }
}
