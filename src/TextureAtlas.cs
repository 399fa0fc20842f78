/*
 * Describes a texture atlas: a grid of tiles, or a list of custom UV units, plus its material,
 * patches and shader color parameters. It maps a sub-texture index and a local UV to a UV across
 * the whole atlas. afterLoadingInit pulls the texture from the material and applies the colors.
 * save writes the listed members to a path built from the package and the key.
 */
using UnityEngine;

[System.Serializable]
public class TextureAtlas : ManifestResourceData
{
	public int mi_TextureAtlasWidth = 1;
	public int mi_TextureAtlasHeight = 1;
	public string m_Key = string.Empty;
	public Material m_Material = null;
	public TexturePatch[] ma_TexturePatch = null;
	public string m_TextureImageFile = string.Empty;
	public string m_ShaderName = string.Empty;
	
	/// <summary>
	/// Not among the saved members, so setAssetPackage must be called before getAssetPath or save
	/// give a full path.
	/// </summary>
	private string m_AssetPackage;
	
	private Texture m_texture;
	
	public ShaderColorParam[] ma_ColorParam = null;
	public bool m_Dbg_Save = false;
	public TextureAtlasUnit[] ma_CustomUnits = null;
	
	public TextureAtlas()
	{ }
	
	public TextureAtlas(int _width, int _height)
	{
		mi_TextureAtlasWidth = _width;
		mi_TextureAtlasHeight = _height;
	}

	public Material GetMaterial()
	{
		return m_Material;
	}

	/// <summary>
	/// m_Material, the package and the cached texture are not listed, so they are not part of the
	/// saved data.
	/// </summary>
	public override string[] DataSaveMembers()
	{
		return new string[] { "mi_TextureAtlasWidth",
							"mi_TextureAtlasHeight",
							"m_Key",
							"ma_TexturePatch",
							"m_TextureImageFile",
							"m_ShaderName",
							"ma_ColorParam","ma_CustomUnits" };
		
	}
	
	public override void AfterLoading()
	{
		m_TextureImageFile = AssetPath.SafeLegacyPathConvert( "UPDG", AssetType.TextureAtlasImage, m_TextureImageFile );
	}
	
	public void save()
	{
		AssetPath assetPath = getAssetPath();

		ManifestData saveData = CommonSerializer.SaveField( this );
		
		FileIOManager.SaveAsset_Legacy<ManifestData>( saveData, assetPath.ToString() );
	}
	
	public AssetPath getImageAssetPath()
	{
		return new AssetPath(m_TextureImageFile);
	}
	
	public void setAssetPackage(string assetPackage) 
	{
		m_AssetPackage = assetPackage;
	}
	
	public string getAssetPackage()
	{
		return m_AssetPackage;
	}
	
	public AssetPath getAssetPath()
	{
		return new AssetPath(m_AssetPackage,AssetType.TextureAtlas,m_Key);
	}
	
	public int getAtlasWidth()
	{
		return mi_TextureAtlasWidth;
	}
	
	public int getAtlasHeight()
	{
		return mi_TextureAtlasHeight;
	}
	
	public string getKey()
	{
		return m_Key;
	}

	public void afterLoadingInit()
	{
		// Does nothing without a material. Color parameters are applied in array order, so a
		// repeated name keeps its last value.
		if( m_Material )
		{	
			setTexture( m_Material.mainTexture );
			
			if( ma_ColorParam != null )
			{
				for(int i=0, imax=ma_ColorParam.Length; i<imax; ++i )
				{
					m_Material.SetColor( ma_ColorParam[i].m_ParamName, ma_ColorParam[i].m_ParamValue );
				}
			}
		}
	}	
	
	public Texture getTexture()
	{
		return m_texture;
	}
	
	public void setTexture(Texture _texture)
	{
		m_texture = _texture;
	}
	
	public int getTextureWidth()
	{
		// Reports 0 when no texture is set.
		if( m_texture )
			return m_texture.width;
		
		return 0;
	}

	public int getTextureHeight()
	{
		if( m_texture )
			return m_texture.height;
		
		return 0;
	}

	public int getTexturePatchCount()
	{
		int count = 0;
		
		if( ma_TexturePatch != null )
			count = ma_TexturePatch.Length;

		return count;
	}

	public bool testTextureFlag( int id, TextureFlag flag )
	{
		int patchCount = getTexturePatchCount();
		
		bool found = false;
		bool passed = false;
		
		// Stops at the first non-null patch with a matching id and returns that patch's flag. If
		// no patch matches, the result is false.
		for(int i=0; i<patchCount && !found; ++i)
		{
			TexturePatch texPatch = ma_TexturePatch[i];
			
			if( texPatch != null && texPatch.getId() == id )
			{
				found = true;
				passed = texPatch.testFlag( flag );
			}
		}

		return passed;
	}
	
	public Vector2 getGlobalBlendedUV(int i_StartSubTexture, int i_EndSubTexture, float f_Ratio, Vector2 v_localUV)
	{
		Vector2 startUV = getGlobalUV(i_StartSubTexture, v_localUV);
		Vector2 endUV = getGlobalUV(i_EndSubTexture, v_localUV);
		
		// Vector2.Lerp clamps the ratio, so 0 gives the start tile's UV, 1 gives the end tile's,
		// and values outside 0 to 1 are held at those ends.
		Vector2 globalUV = Vector2.Lerp(startUV, endUV, f_Ratio);
		
		return globalUV;
	}	
	
	public Vector2 getGlobalUV_CustomUnits(int i_SubTexture, Vector2 v_localUV)
	{
		// The local UV only selects a corner, with no interpolation: quadrants low/low, high/low,
		// high/high and low/high pick corners 0, 1, 2 and 3.
		int idx = 0;
		
		if( v_localUV.x < 0.5f )
		{
			if( v_localUV.y < 0.5f )
				idx = 0;
			else
				idx = 3;
		}
		else
		{
			if( v_localUV.y < 0.5f )
				idx = 1;
			else
				idx = 2;
		}
		
		if( i_SubTexture < ma_CustomUnits.Length )
		{
			// A three-corner unit has no fourth corner, so the high/low quadrant logs a warning
			// and falls through to (0,0).
			if( idx == 3 && ma_CustomUnits[i_SubTexture].ma_UV.Length == 3 )
			{ Debug.LogWarning("A triangle texture is applied to a quad"); }
			else
				return ma_CustomUnits[i_SubTexture].ma_UV[idx];
		}
		else
		{
			Debug.LogError("Custom Unit "+i_SubTexture+" does not exist in "+m_Key);
		}

		return new Vector2(0f,0f);
	}
	
	public Vector2 getGlobalUV(int i_SubTexture, Vector2 v_localUV)
	{
		// Any custom units replace the grid mapping completely.
		if( ma_CustomUnits != null && ma_CustomUnits.Length > 0 )
			return getGlobalUV_CustomUnits(i_SubTexture,v_localUV);
			
		Vector2 v_globalUV;
		// Example: on a 4x2 grid, sub-texture 5 is tile (1,1). Local (0.5,0.5) gives x = 1.5/4 =
		// 0.375 and y = 1.5/2 = 0.75, which the flip below turns into 0.25. The width must not be
		// zero.
		int i_tileX = i_SubTexture % mi_TextureAtlasWidth;
		int i_tileY = i_SubTexture / mi_TextureAtlasWidth;
		
		float f_texTileWidth = 1f / mi_TextureAtlasWidth;
		float f_texTileHeight = 1f / mi_TextureAtlasHeight;
		
		v_globalUV.x = i_tileX + v_localUV.x;
		v_globalUV.y = i_tileY + v_localUV.y;
		
		v_globalUV.x *= f_texTileWidth;
		v_globalUV.y *= f_texTileHeight;
		
		
		// Tile rows count from the top, while UV y grows upward.
		v_globalUV.y = 1f - v_globalUV.y;
		
		// UVs on a tile's border are pulled one 1/256 step inward, so sampling does not bleed into
		// the neighboring tile.
		float oneTexelWidth = 1f / ( 256f );
		
		if( v_localUV.x <= 0 )
		{
			v_globalUV.x += oneTexelWidth;
		}
		else if( v_localUV.x >= 1 )
		{
			v_globalUV.x -= oneTexelWidth;
		}
		
		if( v_localUV.y <= 0 )
		{
			// The step is subtracted because y has already been flipped, so local bottom lies at
			// the tile's upper UV edge.
			v_globalUV.y -= oneTexelWidth;
		}
		else if( v_localUV.y >= 1 )
		{
			v_globalUV.y += oneTexelWidth;
		}
		
		return v_globalUV;
	}
}
