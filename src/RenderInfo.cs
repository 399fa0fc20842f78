/*
 * Holds a face's render settings per direction, index 0 front and 1 back: visibility, texture id,
 * rotation, flip and anim slot, plus a UV-changed flag per direction. Texture, rotation and flip
 * setters and copy raise both flags; a consumer reads hasUVChanged and clears it with
 * ackUVChanged. Only the five arrays named in DataSaveMembers are saved, and AfterLoading
 * recreates the flags as false. Every accessor indexes by direction, so only 0 and 1 are valid.
 */
using UnityEngine;


public class RenderInfo : ManifestResourceData
{
  // Visible on [0]front, [1]back
  private bool[] mab_VisibleFrom;
 
  // La texture qui est sur la face
  public int[] mai_textureId;

  public TextureRotate[] ma_Rotate;

  // Le flip de la texture sur la face
  public TextureFlip[] ma_Flip;

  //Animations overlay
  public int[] mai_FaceAnimSlot;

  // Indicates that the UV of each direction has changed
  // and that therefore the meshes and UVs need to be recomputed
  // [0] = Front, [1] Back
  private bool[] mab_UVChanged;

  /// <summary>
  /// Leaves every array null, so accessors throw until they are assigned; AfterLoading assigns only
  /// mab_UVChanged.
  /// </summary>
  public RenderInfo()
  {
  }

  /// <summary>
  /// Texture ids stay 0 and both UV flags start false, unlike the four-argument constructor, which
  /// raises them.
  /// </summary>
  public RenderInfo(bool b_VisibleFromFrontside, bool b_VisibleFromBackside)
  {
    mab_VisibleFrom = new bool[2];
    mai_textureId = new int[2];
    ma_Rotate = new TextureRotate[2];
    ma_Flip = new TextureFlip[2];
    mai_FaceAnimSlot = new int[2];

    mab_UVChanged = new bool[2];

    mab_VisibleFrom[0] = b_VisibleFromFrontside;
    mab_VisibleFrom[1] = b_VisibleFromBackside;

    ma_Rotate[0] = TextureRotate.Rotate0;
    ma_Rotate[1] = TextureRotate.Rotate0;

    ma_Flip[0] = TextureFlip.NoFlip;
    ma_Flip[1] = TextureFlip.NoFlip;

    mai_FaceAnimSlot[0] = -1;
    mai_FaceAnimSlot[1] = -1;
  }

  public RenderInfo(bool b_VisibleFromFrontside, bool b_VisibleFromBackside, int i_TextureIdFrontside, int i_TextureBackside)
  {
    mab_VisibleFrom = new bool[2];
    mai_textureId = new int[2];
    ma_Rotate = new TextureRotate[2];
    ma_Flip = new TextureFlip[2];
    mai_FaceAnimSlot = new int[2];

    mab_UVChanged = new bool[2];

    mab_VisibleFrom[0] = b_VisibleFromFrontside;
    mab_VisibleFrom[1] = b_VisibleFromBackside;

    mai_textureId[0] = i_TextureIdFrontside;
    mai_textureId[1] = i_TextureBackside;

    ma_Rotate[0] = TextureRotate.Rotate0;
    ma_Rotate[1] = TextureRotate.Rotate0;

    ma_Flip[0] = TextureFlip.NoFlip;
    ma_Flip[1] = TextureFlip.NoFlip;

    mai_FaceAnimSlot[0] = -1;
    mai_FaceAnimSlot[1] = -1;

    notifyUVChanged();

  }

  public override string[] DataSaveMembers()
  {
    return new string[] { "mab_VisibleFrom", "mai_textureId", "ma_Rotate", "ma_Flip", "mai_FaceAnimSlot" };
  }

  /// <summary>
  /// Flags start false after loading, so nothing is marked for UV recompute by this object.
  /// </summary>
  public override void AfterLoading()
  {
    mab_UVChanged = new bool[2];
  }

  /// <summary>
  /// Anim slot and visibility changes do not raise the UV flags.
  /// </summary>
  public void setFaceAnimSlot(int _direction, int i_FaceAnimSlot)
  {
    mai_FaceAnimSlot[_direction] = i_FaceAnimSlot;
  }

  public int getFaceAnimSlot(int _direction)
  {
    return mai_FaceAnimSlot[_direction];
  }

  public void setTextureId(int _direction, int i_textureId)
  {
    mai_textureId[_direction] = i_textureId;
    notifyUVChanged();
  }

  public int getTextureId(int _direction)
  {
    return mai_textureId[_direction];
  }

  public bool visibleFrom(int _direction)
  {
    return mab_VisibleFrom[_direction];
  }

  public void setVisibleFrom(int _direction, bool b_Visible)
  {
    mab_VisibleFrom[_direction] = b_Visible;
  }

  public void setTextureRotate(int _direction, TextureRotate _rotate)
  {
    notifyUVChanged();
    ma_Rotate[_direction] = _rotate;
  }

 
  public TextureRotate getTextureRotate(int _direction)
  {
    return ma_Rotate[_direction];
  }

  public void setTextureFlip(int _direction, TextureFlip _flip)
  {
    notifyUVChanged();
    ma_Flip[_direction] = _flip;
  }

  public TextureFlip getTextureFlip(int _direction)
  {
    return ma_Flip[_direction];
  }

  /// <summary>
  /// Swaps visibility, texture, rotation and flip between the two sides but not the anim slots, and
  /// raises no UV flag.
  /// </summary>
  public void flipInfo()
  {// ATTENTION ce n'est PAS un flip indépendant sur les Bump (inversion de normale) ou les Hole (walkable)
    //visibility:
    bool bVisible0 = mab_VisibleFrom[0];
    mab_VisibleFrom[0] = mab_VisibleFrom[1];
    mab_VisibleFrom[1] = bVisible0;
    //textureId
    int iTextureId0 = mai_textureId[0];
    mai_textureId[0] = mai_textureId[1];
    mai_textureId[1] = iTextureId0;
    //Rotate
    TextureRotate eRotate0 = ma_Rotate[0];
    ma_Rotate[0] = ma_Rotate[1];
    ma_Rotate[1] = eRotate0;
    //Flip
    TextureFlip eFlip0 = ma_Flip[0];
    ma_Flip[0] = ma_Flip[1];
    ma_Flip[1] = eFlip0;
  }

  public void notifyUVChanged()
  {
    notifyUVChanged(0);
    notifyUVChanged(1);
  }

  /// <summary>
  /// Any direction other than 0 or 1 throws IndexOutOfRangeException.
  /// </summary>
  public void notifyUVChanged(int _direction)
  {
    mab_UVChanged[_direction] = true;
  }

  public void ackUVChanged(int _direction)
  {
    mab_UVChanged[_direction] = false;
  }

  public bool hasUVChanged(int _direction)
  {
    return mab_UVChanged[_direction];
  }

  /// <summary>
  /// Copies everything except the anim slots; both objects need their arrays allocated.
  /// </summary>
  public void copy(RenderInfo _renderInfo)
  {
    mab_VisibleFrom[0] = _renderInfo.visibleFrom(0);
    mab_VisibleFrom[1] = _renderInfo.visibleFrom(1);

    mai_textureId[0] = _renderInfo.getTextureId(0);
    mai_textureId[1] = _renderInfo.getTextureId(1);

    ma_Rotate[0] = _renderInfo.getTextureRotate(0);
    ma_Rotate[1] = _renderInfo.getTextureRotate(1);

    ma_Flip[0] = _renderInfo.getTextureFlip(0);
    ma_Flip[1] = _renderInfo.getTextureFlip(1);

    notifyUVChanged();
  }
}
