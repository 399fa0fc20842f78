/*
 * Turns a tree of ManifestData records into a compact byte array and back, and defines a
 * serializable bundle of sky, ambient, clock and fog settings that can be pushed to the current
 * level and to the sky materials. Save counts how often each type and field name occurs and builds
 * a name table sorted by frequency. It sizes the buffer exactly with ComputeByteSize, then writes
 * a version word, the table and each record recursively, and finally re-reads its own output
 * through Load. Each name in the stream is stored as a one-byte header plus a table index,
 * optionally followed by an array slot number. BinaryParser keeps the buffer, head, table and
 * version as instance state that every read and write call shares.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Sky gradient, ambient, world clock and fog values for a level, which the manifest system saves
/// by member name.
/// </summary>
[System.Serializable]
public class WorldRenderSettings : ManifestSerializable
{
	public bool m_UseFog;	
	/// <summary>
	/// Default bottom gradient colour; like the other colours here it is pushed to the skybox
	/// material by ApplySettings.
	/// </summary>
	public Color	m_BottomColor	= new Color( 0.36078432f, 0.6745098f, 0.8509804f );
	public Color	m_TopColor		= new Color( 0.03529412f, 0.14117648f, 0.5764706f );
	public Color	m_HorizonColor	= new Color( 0.6627451f, 0.627451f, 0.654902f );
	public Color	m_Ambient		= new Color( 0.6627451f, 0.627451f, 0.654902f );
	/// <summary>
	/// Passed to SetWorldClock by ApplySettings.
	/// </summary>
	public float	m_GameClock		= 12;
	
	public Color	m_SkyTopCenterColor	= Color.white;
	public Color	m_SkyTopEdgeColor	= Color.black;
	
	/// <summary>
	/// The fog fields are saved and copied along with the rest, but ApplySettings does not read
	/// them.
	/// </summary>
	public float m_FogIntensity = 0.004f;
	public Color m_FogColor = Color.white;

	/// <summary>
	/// Names of the members the manifest system stores for this object; they must match the field
	/// names exactly, because they are looked up as strings.
	/// </summary>
	public override string[] DataSaveMembers()
	{
		return new string[] { "m_BottomColor", "m_TopColor", "m_HorizonColor", "m_Ambient", "m_GameClock", "m_SkyTopCenterColor", "m_SkyTopEdgeColor", "m_UseFog", "m_FogIntensity", "m_FogColor" };
	}
	
	/// <summary>
	/// Returns the same ten names as DataSaveMembers, so a new object's player save covers every
	/// setting.
	/// </summary>
	public override string[] PlayerSaveMembers_OnNewObject()
	{
		return new string[] { "m_BottomColor", "m_TopColor", "m_HorizonColor", "m_Ambient", "m_GameClock", "m_SkyTopCenterColor", "m_SkyTopEdgeColor", "m_UseFog", "m_FogIntensity", "m_FogColor" };
	}

	/// <summary>
	/// Registers this object as the level's active settings; it does nothing when no level is
	/// loaded, and it does not apply anything by itself.
	/// </summary>
	public void SetAsCurrent()
	{
		Level level = Game.getInstance().getCurrentLevel();
		if (level != null)
		{
			level.SetCurrentWorldRenderSettings( this );
		}
	}
	
	/// <summary>
	/// Pushes the colours and clock to the running game. Each material is written only if it
	/// exists, but the ambient light, the clock and the sky-top rebuild are always called.
	/// </summary>
	public void ApplySettings()
	{
		Material skyboxMaterial = Game.getInstance().GetSkyboxMaterial();
		if (skyboxMaterial)
		{
			skyboxMaterial.SetColor( "_GradientColorBottom", m_BottomColor );
			skyboxMaterial.SetColor( "_GradientColorTop", m_TopColor );
			// The horizon colour feeds the shader's _GradientAmbient property, while m_Ambient
			// goes to the game's ambient light below.
			skyboxMaterial.SetColor( "_GradientAmbient", m_HorizonColor );
		}
		
		Game.getInstance().SetAmbientLight_Game( m_Ambient );
		Game.getInstance().SetWorldClock( m_GameClock );
		
		Material skyTopMaterial = Game.getInstance().GetSkyTopMaterial();
		if (skyTopMaterial)
		{
			skyTopMaterial.SetColor( "_GradientColorCenter", m_SkyTopCenterColor );
			skyTopMaterial.SetColor( "_GradientColorEdge", m_SkyTopEdgeColor );
		}
		
		// Called after the sky-top colours are set, so the rebuild sees the new values.
		Game.getInstance().RebuildSkyTop();
	}

	/// <summary>
	/// Copies all ten saved values field by field, so the two objects keep separate values
	/// afterwards. A null source throws on the first read.
	/// </summary>
	public void CopySettings( WorldRenderSettings sourceSettings )
	{ 
		m_BottomColor		= sourceSettings.m_BottomColor;
		m_TopColor			= sourceSettings.m_TopColor;
		m_HorizonColor		= sourceSettings.m_HorizonColor;
		m_Ambient			= sourceSettings.m_Ambient;
		m_GameClock			= sourceSettings.m_GameClock;
		m_SkyTopCenterColor = sourceSettings.m_SkyTopCenterColor;
		m_SkyTopEdgeColor	= sourceSettings.m_SkyTopEdgeColor;
		m_UseFog			= sourceSettings.m_UseFog;
		m_FogIntensity		= sourceSettings.m_FogIntensity;
		m_FogColor			= sourceSettings.m_FogColor;
	}
}

public class NameLUTEntry
{
	public string m_FieldName;
	public int m_Count;
}

/// <summary>
/// Binary format: a 4-byte version, a ushort count of name-table entries, each entry as a ushort
/// length plus UTF-16 chars, then the root record. A record is a type-name reference, a 4-byte tag,
/// a ushort presence mask, and for each present kind a uint count followed by (name reference,
/// value) pairs. Multi-byte values use BitConverter and so follow the machine's byte order.
/// </summary>
public class BinaryParser
{
	// Constants
	public const int c_HeaderByteCount = 4;
	/// <summary>
	/// Two bytes for a ushort; the same constant sizes both each record's presence mask and the
	/// table count at the root.
	/// </summary>
	public const int c_FieldPresenceByteCount = 2;
	public const int c_ArrayHeaderByteCount = 4;
	public const int c_StringHeaderByteCount = 4;
	public const int c_LutHeaderByteCount = 2;
	public const int c_LutNameHeaderByteCount = 2;

	// Version Codes
	const uint c_VersionCode_1 = 0xf0000001;


	// LUTName header flags
	const byte c_LUTNameHeader_Flag_Normal			= (1 << 0); // (1 bin, 1 dec)
	/// <summary>
	/// The name-header byte packs three 2-bit groups. Bits 0-1 give the kind, bits 2-3 the width of
	/// the table index, and bits 4-5 the width of the slot number. Example: slot 300 of the name at
	/// index 5 is written as 0x03|0x04|0x20 = 0x27, then the byte 5, then a ushort 300.
	/// </summary>
	const byte c_LUTNameHeader_Flag_ArrayLength		= (1 << 1); // (2 bin, 2 dec)
	const byte c_LUTNameHeader_Flag_ArraySlot		= (1 << 0) | (1 << 1); // (3 bin, 3 dec) (Includes not just a lut, but an index into the array)
	const byte c_LUTNameHeader_Flag_Mask			= (1 << 0) | (1 << 1);

	const byte c_LUTNameHeader_FieldIndexLength_1		= (1 << 2); // (bin 1, dec 4) Indicates a 8-bit value for field index
	const byte c_LUTNameHeader_FieldIndexLength_2		= (1 << 3); // (bin 2, dec 8) Indicates a 16-bit value for field index
	const byte c_LUTNameHeader_FieldIndexLength_4		= (1 << 2) | (1 << 3); // (bin 3, dec 12) Indicates a 32-bit value for field index
	const byte c_LUTNameHeader_FieldIndexLength_Mask	= (1 << 2) | (1 << 3);

	const byte c_LUTNameHeader_ArraySlotLength_1	 = (1 << 4); // (bin 1, dec 16) Indicates a 8-bit value for array slot index
	const byte c_LUTNameHeader_ArraySlotLength_2	 = (1 << 5); // (bin 2, dec 32) Indiates a 16-bit value for array slot index
	const byte c_LUTNameHeader_ArraySlotLength_4	 = (1 << 4) | (1 << 5); // (bin 3, dec 48) Indicates a 32-bit value for array slot index
	const byte c_LUTNameHeader_ArraySlotLength_Mask	 = (1 << 4) | (1 << 5);

	// Files
	ManifestData m_Data;	
	/// <summary>
	/// Sized once by AllocateBuffer from ComputeByteSize; writes past that size throw, because the
	/// array never grows.
	/// </summary>
	byte[] m_Buffer;
	
	// LUT
	List<string> m_Lut = new List<string>();
	/// <summary>
	/// Maps each name back to its position in m_Lut; the two collections are always cleared and
	/// filled together.
	/// </summary>
	Dictionary<string, int> m_LutDictionary = new Dictionary<string, int>();

	// Parser
	public int m_Head;		
	public uint m_Version;

	// TagFlag
	ushort c_BoolPresenceFlag 			= (1 << 0);
	ushort c_ColorPresenceFlag 			= (1 << 1);
	ushort c_IntPresenceFlag 			= (1 << 2);
	ushort c_FloatPresenceFlag 			= (1 << 3);
	ushort c_QuaternionPresenceFlag 	= (1 << 4);
	ushort c_Vector2PresenceFlag 		= (1 << 5);
	ushort c_Vector3PresenceFlag 		= (1 << 6);
	ushort c_StringPresenceFlag 		= (1 << 7);
	ushort c_ManifestDataPresenceFlag 	= (1 << 8);
	
	//
	// Public Functions
	//

	void AddOccurence( string name, Dictionary< string, int > occurenceDictionary )
	{
		// Counts one more use of a name, so the table can put the most used names first.
		if ( occurenceDictionary.ContainsKey( name ) )
		{
			occurenceDictionary[ name ]++;
		}
		else
		{
			occurenceDictionary.Add( name, 1 );
		}
	}

	/// <summary>
	/// Walks the tree depth first, counting the record's type name and every accessor field name.
	/// It descends into fields whose container type is ManifestData. A null record, including a
	/// null child, adds nothing.
	/// </summary>
	void BuildNameLUTDictionary( ManifestData data, Dictionary< string, int > occurenceDictionary )
	{
		if ( data == null )
		{
			return;
		}

		AddOccurence( data.m_Type, occurenceDictionary );

		// Accessors
		List< DataAccessor > accessorList = data.GenerateAccessorList();
		foreach ( DataAccessor accessor in accessorList )
		{
			AddOccurence( accessor.m_FieldName, occurenceDictionary );
			if ( accessor.m_ContainerDataType == typeof( ManifestData ) )
			{
				BuildNameLUTDictionary( data.Get( accessor ) as ManifestData, occurenceDictionary );
			}
		}
	}

	/// <summary>
	/// Ranks names by frequency, so the busiest names get the lowest indices and fit the one-byte
	/// index form. Example: a name used 500 times lands at index 0 and costs one index byte per
	/// use, not two.
	/// </summary>
	public void BuildNameLUT()
	{
		Dictionary< string, int > occurenceDictionary = new Dictionary< string, int >();

		BuildNameLUTDictionary( m_Data, occurenceDictionary );

		// Sort names by occurence
		List< KeyValuePair< string, int > > sortedKeyValues = new List< KeyValuePair< string, int > >();
		foreach( KeyValuePair< string, int > pair in occurenceDictionary )
		{
			sortedKeyValues.Add( pair );
		}
		sortedKeyValues.Sort( 
			delegate( KeyValuePair< string, int > firstPair, KeyValuePair< string, int > nextPair )
			{
				// The negated comparison sorts by descending count. List.Sort is not stable, so
				// names with equal counts can come out in any order. That is harmless, because the
				// table is written into the stream and read back as is.
				return -firstPair.Value.CompareTo( nextPair.Value );
			}
		); 

		// Check
		StringBuilder builder = new StringBuilder( "Name LUT:\n" );
		foreach ( KeyValuePair< string, int > pair in sortedKeyValues )
		{
			builder.AppendLine( pair.Key + ": " + pair.Value );
		}

		// Create LUT
		int count = sortedKeyValues.Count;
		// Both lookups are rebuilt from scratch, so the index of each name equals its list
		// position.
		m_Lut.Clear();
		m_LutDictionary.Clear();
		for ( int i = 0; i < count; ++i )
		{
			m_Lut.Add( sortedKeyValues[ i ].Key );
			m_LutDictionary.Add( sortedKeyValues[ i ].Key, i );
		}
	}

	/// <summary>
	/// Splits "name#suffix" into its parts. A suffix of "Length" marks an array length, and any
	/// other suffix must be an integer slot, or int.Parse throws. Index widths follow the value:
	/// below 256 uses 1 byte, below 65536 uses 2 bytes, anything larger uses 4. An unknown name
	/// logs an error and leaves the index at 0 with a width of 0.
	/// </summary>
	public void ParseFieldName( string fullFieldName, out int fieldLUTIndex, out bool isArrayLength, out bool isArraySlot, out int arraySlotIndex, out int fieldLUTIndexByteCount, out int arrayRankByteCount )
	{
		fieldLUTIndexByteCount= 0;
		arrayRankByteCount = 0;
		
		fieldLUTIndex = 0;
		isArraySlot = false;
		isArrayLength = false;
		arraySlotIndex = 0;
		// Only the first two parts are used; any text after a second '#' is ignored.
		string[] splittedFieldName = fullFieldName.Split( '#' );
		string fieldName = splittedFieldName[ 0 ];
		if ( m_LutDictionary.ContainsKey( fieldName ) )
		{
			fieldLUTIndex = m_LutDictionary[ fieldName ];
			if ( fieldLUTIndex < 0x100 )			{ fieldLUTIndexByteCount = sizeof(byte);	}
			else if ( fieldLUTIndex < 0x10000 )		{ fieldLUTIndexByteCount = sizeof(ushort);	}
			else									{ fieldLUTIndexByteCount = sizeof(uint);	}
		}
		else
		{
			Debug.LogError( ("Error, unexpected field name not found in the LUT : " + fieldName ) );
		}

		if ( splittedFieldName.Length > 1 )
		{
			if (splittedFieldName[ 1 ] != "Length")
			{
				// Example: "m_Points#300" gives slot 300, which needs a 2-byte slot width.
				arraySlotIndex = int.Parse(splittedFieldName[ 1 ]);
				if ( arraySlotIndex < 0x100 )			{ arrayRankByteCount = sizeof(byte);	}
				else if ( arraySlotIndex < 0x10000 )	{ arrayRankByteCount = sizeof(ushort);	}
				else									{ arrayRankByteCount = sizeof(uint);	}
				isArraySlot = true;
			}
			else
			{
				isArrayLength = true;
			}
		}
	}

	/// <summary>
	/// Size of one encoded name: the header byte, plus the index bytes, plus the slot bytes.
	/// Example: "m_Points#300" with table index 2 costs 1 + 1 + 2 = 4 bytes. This must agree with
	/// what WriteLUTString emits, or the buffer is mis-sized.
	/// </summary>
	public int ComputeFieldHeaderByteSize( string fullFieldName )
	{
		int fieldLUTIndexByteCount = sizeof(byte);
		int arrayRankByteCount = 0;
		
		bool isArrayLength = false;
		bool isArraySlot = false;
		int fieldLUTIndex = 0;
		int arraySlotIndex = 0;
		ParseFieldName( fullFieldName, out fieldLUTIndex, out isArrayLength, out isArraySlot, out arraySlotIndex, out fieldLUTIndexByteCount, out arrayRankByteCount );
		
		return sizeof(byte) + fieldLUTIndexByteCount + arrayRankByteCount;
	}

	
	/// <summary>
	/// Computes the exact byte size that Save will write, mirroring WriteHeader, WriteLUT and
	/// WriteFields piece by piece. The lut argument must already hold the final table, since name
	/// sizes come from m_LutDictionary. Nested records recurse with depth + 1, so the header and
	/// table are counted only once.
	/// </summary>
	public int ComputeByteSize( ManifestData data, List< string > lut, int depth )
	{
		if ( data == null ) { Debug.Log( "Trying to add null data" ); }

		int byteCount = 0;

		// Reserve room for header
		if ( depth == 0 )
		{
			byteCount += c_HeaderByteCount;
			// These two bytes hold the ushort table count that WriteLUT writes.
			byteCount += c_FieldPresenceByteCount;
			
			// reserved room for LUT
			int lutCount = lut.Count;
			for ( int i = 0; i < lutCount; ++i )
			{
				byteCount += c_LutHeaderByteCount; // 2 byte header
				// Each character is stored as a 2-byte UTF-16 unit. Example: "m_Tag" costs 2 + 5 *
				// 2 = 12 bytes.
				byteCount += lut[ i ].Length * 2; // 2 bytes per char
			}
		}

		byteCount += ComputeFieldHeaderByteSize( data.m_Type );
		// Matches the tag that WriteFields writes and ReadInt32 reads back.
		byteCount += 4; // 4 bytes for the tag
		byteCount += c_FieldPresenceByteCount; // 2 bytes for presence field

		// For each member, check for presence and add required room
		if ( data.ma_Bool != null && data.ma_Bool.Count > 0 )
		{
			// An empty or null list costs nothing; a non-empty one adds a 4-byte element count.
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< bool > dataElement in data.ma_Bool )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				byteCount += 1; // bool on one byte
			}
		}
		
		if ( data.ma_Color != null && data.ma_Color.Count > 0 )
		{
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< Color > dataElement in data.ma_Color )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				// Colours are written as Color32, so each one takes one byte per channel.
				byteCount += 4; // color in RGBA
			}
		}
		
		if ( data.ma_Int != null && data.ma_Int.Count > 0 )
		{
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< int > dataElement in data.ma_Int )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				byteCount += 4; // int
			}
		}
		
		if ( data.ma_Float != null && data.ma_Float.Count > 0 )
		{
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< float > dataElement in data.ma_Float )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				byteCount += 4; // float
			}
		}
		
		if ( data.ma_Quaternion != null && data.ma_Quaternion.Count > 0 )
		{
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< Quaternion > dataElement in data.ma_Quaternion )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				byteCount += 4 * 4; // Quaternion has 4 floats
			}
		}
		
		if(data.ma_Vector2 != null && data.ma_Vector2.Count > 0)
		{
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< Vector2 > dataElement in data.ma_Vector2 )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				byteCount += 2 * 4; // Vector2 has 2 floats
			}
		}
		
		if(data.ma_Vector3 != null && data.ma_Vector3.Count > 0)
		{
			byteCount += c_ArrayHeaderByteCount;
			foreach ( DataContainer< Vector3 > dataElement in data.ma_Vector3 )
			{
				byteCount += ComputeFieldHeaderByteSize( dataElement.name );
				byteCount += 3 * 4; // Vector3 has 3 floats
			}
		}
		
		if ( data.ma_String != null && data.ma_String.Count > 0 )
		{
			int stringCount = data.ma_String.Count;
			byteCount += c_ArrayHeaderByteCount;
			for( int i = 0; i < stringCount; ++i )
			{
				byteCount += ComputeFieldHeaderByteSize( data.ma_String[ i ].name );
				// A string value uses a 4-byte length, unlike the 2-byte length of the table
				// entries. Example: "abc" takes 4 + 6 = 10 bytes plus its name.
				byteCount += c_StringHeaderByteCount + data.ma_String[ i ].data.Length * 2; // 2 bytes per char, raw
			}
		}
		
		
		if ( data.ma_ManifestData != null && data.ma_ManifestData.Count > 0 )
		{
			int elementCount = data.ma_ManifestData.Count;
			byteCount += c_ArrayHeaderByteCount;
			for( int i = 0; i < elementCount; ++i )
			{
				byteCount += ComputeFieldHeaderByteSize( data.ma_ManifestData[ i ].name );
				byteCount += ComputeByteSize( data.ma_ManifestData[ i ].data, lut, depth + 1 );
			}
		}
	
		return byteCount;
	}
	
	/// <summary>
	/// The order of steps matters. The table must exist before sizing, since name widths depend on
	/// indices, and the buffer must exist before any write. The final Load re-reads the output,
	/// resetting m_Head, m_Data and the table from the bytes; its result is not returned.
	/// </summary>
	public byte[] Save( ManifestData data) 
	{ 
		m_Buffer = null;
		m_Lut.Clear();
		m_LutDictionary.Clear();

		m_Data = data;

		// Save always writes version code 1; Load stores whatever version it finds without
		// checking it.
		m_Version = c_VersionCode_1;
		
		BuildNameLUT();

		int rawByteCount = ComputeByteSize( data, m_Lut, 0 ); 
		
		AllocateBuffer( rawByteCount );
		WriteHeader();
		WriteLUT();

		WriteFields( m_Data );	

		Load( m_Buffer );  

		return m_Buffer;
	}	
	
	/// <summary>
	/// Adopts the given array without copying it and resets all parser state, so the version, name
	/// table and records all come from the stream. A truncated stream throws partway through.
	/// </summary>
	public ManifestData Load( byte[] buffer )
	{
		m_Buffer = buffer;
		m_Head = 0;
		m_Data = new ManifestData();		
		
		m_Lut.Clear();
		m_LutDictionary.Clear();
		m_Version = 0; // Unknown yet

		ReadHeader();
		ReadLUT();
		
		ReadFields( m_Data );
		
		return m_Data; 
	}

	//
	// Private Functions
	//

	public void AllocateBuffer( int byteCount )
	{
		// A fresh zeroed array, with the head reset so writing starts at byte 0.
		m_Buffer = new byte[ byteCount ];
		m_Head = 0;
	}

	/// <summary>
	/// Sets a bit only for lists that are non-null and non-empty, the same test WriteFields uses to
	/// decide whether to write a block. The reader relies on these bits alone to know which blocks
	/// follow.
	/// </summary>
	public void WriteFieldPresence( ManifestData data )
	{
		ushort fieldPresence = 0;
		
		if ( data.ma_Bool != null && data.ma_Bool.Count > 0 )				{ fieldPresence |= c_BoolPresenceFlag;			}
		if ( data.ma_Color != null && data.ma_Color.Count > 0 )				{ fieldPresence |= c_ColorPresenceFlag;			}
		if ( data.ma_Int != null && data.ma_Int.Count > 0 )					{ fieldPresence |= c_IntPresenceFlag;			}
		if ( data.ma_Float != null && data.ma_Float.Count > 0 )				{ fieldPresence |= c_FloatPresenceFlag;			}
		if ( data.ma_Quaternion != null && data.ma_Quaternion.Count > 0 )	{ fieldPresence |= c_QuaternionPresenceFlag;	}
		if ( data.ma_Vector2 != null && data.ma_Vector2.Count > 0 )			{ fieldPresence |= c_Vector2PresenceFlag;		}
		if ( data.ma_Vector3 != null && data.ma_Vector3.Count > 0 )			{ fieldPresence |= c_Vector3PresenceFlag;		}
		if ( data.ma_String != null && data.ma_String.Count > 0 )			{ fieldPresence |= c_StringPresenceFlag;		}
		if ( data.ma_ManifestData != null && data.ma_ManifestData.Count > 0 )	{ fieldPresence |= c_ManifestDataPresenceFlag;	}

		Write( fieldPresence );
	}

	// Header
	public void WriteHeader()
	{
		Write( m_Version );
	}
	
	public void ReadHeader()
	{
		m_Version = ReadUInt32();
	}

	public void WriteLUT()
	{
		// The count is cast to ushort, so the table is written as at most 65535 entries.
		ushort lutCount = (ushort) m_Lut.Count;
		Write( lutCount );
		for ( ushort i = 0; i < lutCount; ++i )
		{
			WriteShortString( m_Lut[ i ] );
		}
	}

	/// <summary>
	/// Restores the table in stored order, so indices in the stream map straight back to names.
	/// Duplicate names keep the last index in the dictionary.
	/// </summary>
	public void ReadLUT()
	{
		ushort lutCount = ReadUInt16();
		for ( ushort i = 0; i < lutCount; ++i )
		{
			string nameToAdd = ReadShortString();
			m_Lut.Add( nameToAdd );
			m_LutDictionary[ nameToAdd ] = i;
		}

		StringBuilder builder = new StringBuilder( "ReadLUT :\n" );
		foreach ( string lutString in m_Lut )
		{
			builder.AppendLine( lutString );
		}
	}

	// Fields Saver
	public void WriteFields( ManifestData data )
	{
		if(data == null) 
		{ 
			Debug.Log("Trying to write null data"); 
		} 

		// Write manifestType and association Tag
		WriteLUTString(data.m_Type);
		Write(data.m_Tag);
			
		WriteFieldPresence( data );

		if ( data.ma_Bool != null && data.ma_Bool.Count > 0 )
		{
			// Write element count
			uint elementCount = (uint) data.ma_Bool.Count;
			Write( elementCount );
		
			// The int index is compared against a uint count, so C# widens both to long and the
			// loop compares correctly.
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Bool[ i ].name );
				Write( data.ma_Bool[ i ].data );
			}
		}
		
		if ( data.ma_Color != null && data.ma_Color.Count > 0 )
		{
			// Write element count
			uint elementCount = (uint) data.ma_Color.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Color[ i ].name );
				// Converting to Color32 stores each channel as one byte, so colours come back
				// rounded to steps of 1/255.
				Color32 color = data.ma_Color[ i ].data;
				Write( color.r );
				Write( color.g );
				Write( color.b );
				Write( color.a );
			}
		}
		
		if ( data.ma_Int != null && data.ma_Int.Count > 0 )
		{
			// Write element count
			uint elementCount = (uint) data.ma_Int.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Int[ i ].name );
				Write( data.ma_Int[ i ].data );
			}
		}
		
		if ( data.ma_Float != null && data.ma_Float.Count > 0 )
		{
			// Write element count
			uint elementCount = (uint) data.ma_Float.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Float[ i ].name );
				Write( data.ma_Float[ i ].data );
			}
		}
		
		if ( data.ma_Quaternion != null && data.ma_Quaternion.Count > 0 )
		{
			// Write element count
			uint elementCount = (uint) data.ma_Quaternion.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Quaternion[ i ].name );
				Write( data.ma_Quaternion[ i ].data.x );
				Write( data.ma_Quaternion[ i ].data.y );
				Write( data.ma_Quaternion[ i ].data.z );
				Write( data.ma_Quaternion[ i ].data.w );
			}
		}
		
		if(data.ma_Vector2 != null && data.ma_Vector2.Count > 0)
		{
			// Write element count
			uint elementCount = (uint) data.ma_Vector2.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Vector2[ i ].name );
				Write( data.ma_Vector2[ i ].data.x );
				Write( data.ma_Vector2[ i ].data.y );
			}
		}
		
		if(data.ma_Vector3 != null && data.ma_Vector3.Count > 0)
		{
			// Write element count
			uint elementCount = (uint) data.ma_Vector3.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_Vector3[ i ].name );
				Write( data.ma_Vector3[ i ].data.x );
				Write( data.ma_Vector3[ i ].data.y );
				Write( data.ma_Vector3[ i ].data.z );
			}
		}
		
		if ( data.ma_String != null && data.ma_String.Count > 0 )
		{
			// Write element count
			uint elementCount = (uint) data.ma_String.Count;
			Write( elementCount );
		
			for ( int i = 0; i < elementCount; ++i )
			{ 
				WriteLUTString( data.ma_String[ i ].name );
				// Uses the uint-length string writer, paired with ReadLongString.
				Write( data.ma_String[ i ].data );
			}
		}
		
		if ( data.ma_ManifestData != null && data.ma_ManifestData.Count > 0 )
		{
			// Write sub elements count
			uint subElementCount = (uint) data.ma_ManifestData.Count;
			Write( subElementCount );
		
			for ( int i = 0; i < subElementCount; ++i )
			{ 
				WriteLUTString( data.ma_ManifestData[ i ].name );
				// Recurses with the same head, so the child's bytes follow its name directly in
				// the stream.
				WriteFields( data.ma_ManifestData[ i ].data );
			}
		}
	} 
	
	// Fields Loader
	public void ReadFields(ManifestData data) 
	{ 
		// Read manifestType and association Tag
		data.m_Type	= ReadLUTString();
		// Reads the tag that WriteFields wrote between the type name and the presence mask.
		data.m_Tag	= ReadInt32();
		
		// Fields
		ushort fieldPresenceFlags = ReadUInt16();
		
		if ( ( fieldPresenceFlags & c_BoolPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Bool = new List< DataContainer< bool > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				bool elementData = ReadBool();
				data.ma_Bool.Add( new DataContainer< bool >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_ColorPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Color = new List< DataContainer< Color > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				// The channels are read in argument order, r, g, b, a, which matches the write
				// order.
				Color32 elementData = new Color32( ReadByte(), ReadByte(), ReadByte(), ReadByte() );
				data.ma_Color.Add( new DataContainer< Color >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_IntPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Int = new List< DataContainer< int > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				int elementData = ReadInt32();
				data.ma_Int.Add( new DataContainer< int >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_FloatPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Float = new List< DataContainer< float > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				float elementData = ReadFloat();
				data.ma_Float.Add(new DataContainer< float >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_QuaternionPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Quaternion = new List< DataContainer< Quaternion > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				// x, y, z and w are read in the order they were written, because C# evaluates
				// arguments left to right.
				Quaternion elementData = new Quaternion( ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat() );
				data.ma_Quaternion.Add( new DataContainer< Quaternion >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_Vector2PresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Vector2 = new List< DataContainer< Vector2 > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				Vector2 elementData = new Vector2( ReadFloat(), ReadFloat() );
				data.ma_Vector2.Add( new DataContainer< Vector2 >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_Vector3PresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_Vector3 = new List< DataContainer< Vector3 > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				Vector3 elementData = new Vector3( ReadFloat(), ReadFloat(), ReadFloat() );
				data.ma_Vector3.Add( new DataContainer< Vector3 >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_StringPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_String = new List< DataContainer< string > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				string elementData = ReadLongString();
				data.ma_String.Add(new DataContainer< string >( elementName, elementData ) );		
			}
		}
		
		if ( ( fieldPresenceFlags & c_ManifestDataPresenceFlag ) != 0 )
		{
			// Read element count
			uint elementCount = ReadUInt32();
			data.ma_ManifestData = new List< DataContainer< ManifestData > >();

			for ( int i = 0; i < elementCount; ++i )
			{
				string elementName = ReadLUTString();
				ManifestData elementData = new ManifestData();
				// Recurses before adding the child, so all nested bytes are consumed before the
				// next sibling name is read.
				ReadFields( elementData );
				data.ma_ManifestData.Add( new DataContainer< ManifestData >( elementName, elementData ) );		
			}
		}
	} 

	//
	// Read / Write
	//
	
	// Writing
	public void Write( bool value ) 
	{ 
		// A bool takes one whole byte, 1 or 0; ReadBool treats any non-zero byte as true.
		if(value)
		{
			m_Buffer[ m_Head ] = 1;
		}
		else
		{
			m_Buffer[ m_Head ] = 0;
		}
		
		m_Head += sizeof(byte); 
	}
	public void Write( byte value ) 
	{ 
		m_Buffer[ m_Head ] = value;
		
		m_Head += sizeof(byte); 
	}
	public void Write( int value ) 
	{ 
		// BitConverter gives the bytes in machine order; CopyTo throws if fewer than four bytes
		// remain in the buffer.
		BitConverter.GetBytes( value ).CopyTo( m_Buffer, m_Head ); 
		
		m_Head += sizeof(int); 
	}
	public void Write( uint value ) 
	{ 
		BitConverter.GetBytes( value ).CopyTo( m_Buffer, m_Head ); 
		
		m_Head += sizeof(uint); 
	}
	public void Write( short value ) 
	{ 
		BitConverter.GetBytes( value ).CopyTo( m_Buffer, m_Head ); 
		
		m_Head += sizeof(short); 
	}
	public void Write( ushort value ) 
	{ 
		BitConverter.GetBytes( value ).CopyTo( m_Buffer, m_Head ); 
		
		m_Head += sizeof(ushort); 
	}
	public void Write( float value ) 
	{ 
		BitConverter.GetBytes( value ).CopyTo( m_Buffer, m_Head ); 
		
		m_Head += sizeof(float); 
	}
	/// <summary>
	/// Table-entry form: a ushort length, then the raw UTF-16 chars copied by BlockCopy. The length
	/// counts chars, not bytes.
	/// </summary>
	public void WriteShortString( string value ) 
	{ 
		Write( (ushort) value.Length ); 
		Buffer.BlockCopy( value.ToCharArray(), 0, m_Buffer, m_Head, value.Length * sizeof( char ) );

		m_Head += value.Length * sizeof(char); 
	}
	/// <summary>
	/// Value form of a string: the same layout as a table entry, but with a 4-byte length.
	/// </summary>
	public void Write( string value ) 
	{ 
		Write( (uint)value.Length ); 
		Buffer.BlockCopy( value.ToCharArray(), 0, m_Buffer, m_Head, value.Length * sizeof( char ) );

		m_Head += value.Length * sizeof(char); 
	}

	/// <summary>
	/// Encodes a possibly suffixed name as a header byte, an index of 1, 2 or 4 bytes, and slot
	/// bytes if the name has a slot. Example: "m_Flag#Length" at index 7 becomes the bytes 0x06 and
	/// 7.
	/// </summary>
	public void WriteLUTString( string name ) 
	{ 
		int fieldLUTIndex = 0;
		int arraySlotIndex = 0;
		
		bool isArraySlot = false;
		bool isArrayLength = false;

		int fieldLUTIndexByteCount = 0;
		int arrayRankByteCount = 0;

		ParseFieldName( name, out fieldLUTIndex, out isArrayLength, out isArraySlot, out arraySlotIndex, out fieldLUTIndexByteCount, out arrayRankByteCount );

		byte lutNameHeader = 0;

		// Set field name type
		if ( isArraySlot )		{ lutNameHeader = c_LUTNameHeader_Flag_ArraySlot; }
		else if (isArrayLength) { lutNameHeader = c_LUTNameHeader_Flag_ArrayLength; }
		else 					{ lutNameHeader = c_LUTNameHeader_Flag_Normal; } 

		// Set field index length
		switch ( fieldLUTIndexByteCount )
		{
			// When the name was not found, the width is 0, so no width bits are set and no index
			// bytes follow.
			case sizeof( byte ):		{ lutNameHeader |= c_LUTNameHeader_FieldIndexLength_1; break; }
			case sizeof( ushort ):		{ lutNameHeader |= c_LUTNameHeader_FieldIndexLength_2; break; }
			case sizeof( uint ):		{ lutNameHeader |= c_LUTNameHeader_FieldIndexLength_4; break; }
		}

		// Set array slot length if necessary
		if ( isArraySlot )
		{
			switch ( arrayRankByteCount )
			{
				case sizeof( byte ):		{ lutNameHeader |= c_LUTNameHeader_ArraySlotLength_1; break; }
				case sizeof( ushort ):		{ lutNameHeader |= c_LUTNameHeader_ArraySlotLength_2; break; }
				case sizeof( uint ):		{ lutNameHeader |= c_LUTNameHeader_ArraySlotLength_4; break; }
			}
		}

		Write( lutNameHeader ); 

		switch ( fieldLUTIndexByteCount )
		{
			case sizeof( byte ):		{ Write( (byte)fieldLUTIndex ); break; }
			case sizeof( ushort ):		{ Write( (ushort)fieldLUTIndex ); break; }
			case sizeof( uint ):		{ Write( (uint)fieldLUTIndex ); break; }
		}

		if ( isArraySlot )
		{
			switch ( arrayRankByteCount )
			{
				case sizeof( byte ):	{ Write( (byte) arraySlotIndex ); break; }
				case sizeof( ushort ):	{ Write( (ushort) arraySlotIndex ); break; }
				case sizeof( uint ):	{ Write( (uint) arraySlotIndex ); break; }
			}
		}
	}
	
	// Reading
	public string ReadLUTString()
	{ 
		// Figure out header
		byte lutNameHeader = ReadByte();
		
		// Field index length
		int fieldIndexLength = 0;
		int fieldLengthFlag = ( lutNameHeader & c_LUTNameHeader_FieldIndexLength_Mask );
		if ( fieldLengthFlag == c_LUTNameHeader_FieldIndexLength_1 )		{ fieldIndexLength = sizeof( byte ); }
		else if ( fieldLengthFlag == c_LUTNameHeader_FieldIndexLength_2 )	{ fieldIndexLength = sizeof( ushort ); }
		else if ( fieldLengthFlag == c_LUTNameHeader_FieldIndexLength_4 )	{ fieldIndexLength = sizeof( uint ); }

		// Array slot length
		int arraySlotIndexLength = 0;
		// Slot-width bits are honoured only when the kind bits say array slot; otherwise no slot
		// bytes are read.
		if ( ( lutNameHeader & c_LUTNameHeader_Flag_Mask ) == c_LUTNameHeader_Flag_ArraySlot )
		{
			int slotIndexLengthFlag = ( lutNameHeader & c_LUTNameHeader_ArraySlotLength_Mask );
			if ( slotIndexLengthFlag == c_LUTNameHeader_ArraySlotLength_1 )			{ arraySlotIndexLength = sizeof( byte ); }
			else if ( slotIndexLengthFlag == c_LUTNameHeader_ArraySlotLength_2 )	{ arraySlotIndexLength = sizeof( ushort ); }
			else if ( slotIndexLengthFlag == c_LUTNameHeader_ArraySlotLength_4 )	{ arraySlotIndexLength = sizeof( uint ); }
		}

		// Field index
		uint index = 0;
		switch ( fieldIndexLength )
		{
			case sizeof( byte ):		{ index = ReadByte(); break; }
			case sizeof( ushort ):		{ index = ReadUInt16(); break; }
			case sizeof( uint ):		{ index = ReadUInt32(); break; }
		}

		// Array slot
		uint arraySlot = 0;
		switch ( arraySlotIndexLength )
		{
			case sizeof( byte ):		{ arraySlot = ReadByte(); break; }
			case sizeof( ushort ):		{ arraySlot = ReadUInt16(); break; }
			case sizeof( uint ):		{ arraySlot = ReadUInt32(); break; }
		}

		// Rebuild string
		if ( index >= (uint) m_Lut.Count )
		{
			// A bad index aborts the load, rather than returning a wrong name.
			throw new IndexOutOfRangeException( "LUT index " + index + " outside of LUT sized " + m_Lut.Count );
		}
		string returnString = m_Lut[ (int)index ];
		if ( ( lutNameHeader & c_LUTNameHeader_Flag_Mask ) == c_LUTNameHeader_Flag_ArrayLength )
		{
			returnString += "#" + "Length";
		}
		else if ( ( lutNameHeader & c_LUTNameHeader_Flag_Mask ) == c_LUTNameHeader_Flag_ArraySlot )
		{
			returnString += "#" + arraySlot;
		}
		return returnString; 
	}
	public bool ReadBool() 
	{ 
		byte data = ReadByte();
		if(data == 0) { return false; } 
		return true; 
	}

	public ushort ReadUInt16() 
	{
		ushort data = System.BitConverter.ToUInt16( m_Buffer, m_Head );
		m_Head += sizeof(ushort);
		return data;  
	}
	
	public short ReadInt16() 
	{
		short data = System.BitConverter.ToInt16( m_Buffer, m_Head );
		m_Head += sizeof(short);
		return data;  
	}

	public uint ReadUInt32() 
	{
		uint data = System.BitConverter.ToUInt32( m_Buffer, m_Head );
		m_Head += sizeof(uint);
		return data;  
	}
	
	public int ReadInt32() 
	{
		int data = System.BitConverter.ToInt32( m_Buffer, m_Head );
		m_Head += sizeof(int);
		return data;  
	}

	public float ReadFloat() 
	{
		float data = System.BitConverter.ToSingle( m_Buffer, m_Head );
		m_Head += sizeof(float);
		return data;  
	}

	/// <summary>
	/// Reads a table entry written by WriteShortString. The length is checked against the bytes
	/// left before any allocation.
	/// </summary>
	public string ReadShortString()
	{
		ushort stringLength = ReadUInt16();
		CheckStringLength( stringLength );
		char[] chars = new char[ stringLength ];

		Buffer.BlockCopy( m_Buffer, m_Head, chars, 0, stringLength * sizeof( char ) );
		string data = new string( chars );
		m_Head += stringLength * sizeof(char);
		return data;  
	}

	/// <summary>
	/// Counterpart of Write(string). The uint length is validated first, so a corrupt huge value
	/// throws instead of allocating.
	/// </summary>
	public string ReadLongString()
	{
		uint stringLength = ReadUInt32();
		CheckStringLength( stringLength );
		char[] chars = new char[ (int) stringLength ];

		Buffer.BlockCopy( m_Buffer, m_Head, chars, 0, (int)stringLength * sizeof( char ) );
		string data = new string( chars );
		m_Head += (int)stringLength * sizeof(char);
		return data;  
	}

	private void CheckStringLength( uint stringLength )
	{
		// Uses long arithmetic so that a length near uint.MaxValue, doubled for 2-byte chars,
		// cannot overflow. Example: 10 chars need 20 bytes after the head.
		long remainingBytes = (long) m_Buffer.Length - m_Head;
		if ( m_Head < 0 || (long) stringLength * sizeof( char ) > remainingBytes )
		{
			throw new IndexOutOfRangeException( "Reading string of length " + stringLength + " outside file with head " + m_Head + " in a file sized " + m_Buffer.Length );
		}
	}

	public byte ReadByte() 
	{ 
		// Logs the head and buffer size when reading past the end; the array access below then
		// throws IndexOutOfRangeException.
		if(m_Head >= m_Buffer.Length ) 
		{ 
			Debug.LogError( "Reading outside file with head " + m_Head + " in a file sized " + m_Buffer.Length ); 
		}

		byte data = m_Buffer[ m_Head ];
		
		m_Head += sizeof(byte);
		return data;  
	}
}
