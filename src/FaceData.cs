/// <summary>
/// Holds plain data copies of a face (a point-reference array sized to the face's point count but
/// left zero-filled, its render info and import tag); MapOccurenceData pairs two strings.
/// </summary>
public class FaceData
{
  public int[] ma_PointRef;
  public RenderInfoData m_RenderInfoData;
  public int m_ImportTag;

  public FaceData()
  {

  }
  public FaceData(Face _face)
  {
    ma_PointRef = new int[_face.getPointCount()];
    m_RenderInfoData = new RenderInfoData(_face.getRenderInfo());
    m_ImportTag = _face.m_ImportTag;
  }
}

public class MapOccurenceData
{
  public string m_Key = string.Empty;
  public string m_TA = string.Empty;

  public MapOccurenceData()
  {
  }
  public MapOccurenceData(
    string key,
    string ta
    )
  {
    m_Key = key;
    m_TA = ta;
  }
}
