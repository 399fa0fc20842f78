///////////////////////////////////////////////////////////////////////////////////////////
/// 
///  Face.cs
///
/// A light Face
///
///////////////////////////////////////////////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// A polygon of three or four shared map points that answers geometry queries (normals, plane,
/// centre, edge endpoints, UVs), records which generated mesh triangles and vertices belong to each
/// of its two sides, and pushes positions back inside its edges. Points are saved as map indexes:
/// SetSerializationIndexes fills ma_PointIndex before saving, and SetupFromSerializationIndexes
/// resolves them through the Map after loading. cook() then links each consecutive point pair to an
/// Edge that is shared through the points' own edge lists, registers this face on that edge, and
/// caches an in-plane normal per edge. The neighbour lookups and the safe-zone methods read those
/// cooked results. Side 0 and side 1 have opposite normals and mirrored UVs, and the per-side
/// arrays keep side 0 in their first half.
/// </summary>
public class Face : ManifestResourceData
{
    /// <summary>
    /// Corner points in winding order; its length (3 or 4) drives every point, edge and triangle
    /// count in this class.
    /// </summary>
    public Point[] ma_Point;

    public RenderInfo m_RenderInfo;
    /// <summary>
    /// Mesh triangle indexes per side: the first half belongs to side 0 and the second half to side
    /// 1, and -1 marks an empty slot.
    /// </summary>
    public int[] mai_GeometryTriangleId;
    /// <summary>
    /// Mesh vertex ids, one per point per side, addressed through getVertexInfoIndex.
    /// </summary>
    public int[] ma_GeometryVertexInfo;

    public int m_ImportTag;

    /// <summary>
    /// Filled by cook(): entry i is the shared Edge from point i to point i+1, wrapping to point 0.
    /// </summary>
    Edge[] ma_Edge;
    /// <summary>
    /// Filled by cook() with computeEdgeNormal results. It always has four slots so triangles and
    /// quads both fit, and slots stay Vector3.zero until cook runs.
    /// </summary>
    Vector3[] ma_FaceEdgeNormal;

    /// <summary>
    /// Map indexes of the points, the only form in which the points are saved.
    /// </summary>
    public int[] ma_PointIndex;

    // path info
    PathInfo m_PathInfo;

    /// <summary>
    /// Leaves every array null until SetupFromSerializationIndexes or SetPointCount allocates them.
    /// </summary>
    public Face() {
    }

    /// <summary>
    /// The points must be stored in winding order, because getNormal, getEdgePoint and cook all
    /// read them by position.
    /// </summary>
    public Face(Point _A, Point _B, Point _C, Point _D)
    {
        SetPointCount(4);
        ma_Point[0] = _A;
        ma_Point[1] = _B;
        ma_Point[2] = _C;
        ma_Point[3] = _D;
    }

    public Face(Point _A, Point _B, Point _C)
    {
        SetPointCount(3);
        ma_Point[0] = _A;
        ma_Point[1] = _B;
        ma_Point[2] = _C;
    }

    /// <summary>
    /// Minimum distance kept from each edge by replacePosInSafeZone, and the lower bound of the
    /// guard rail in replaceInTransitSafeZone.
    /// </summary>
    public static float c_SafeZoneMargin = 0.020f;

    /// <summary>
    /// Must run before saving, since ma_Point itself is not in DataSaveMembers.
    /// </summary>
    public void SetSerializationIndexes()
    {
        int pointCount = getPointCount();
        ma_PointIndex = new int[pointCount];
        for(int i = 0; i < pointCount; i++)
        {
            ma_PointIndex[i] = ma_Point[i].GetSerializationIndex();
        }
    }

    /// <summary>
    /// Needs ma_PointIndex to be loaded. Passing true keeps the loaded m_RenderInfo instead of
    /// replacing it with a default one. Edges and cooked normals are not restored here; cook()
    /// builds them.
    /// </summary>
    public void SetupFromSerializationIndexes(Map map)
    {
        int pointCount = ma_PointIndex.Length;
        SetPointCount(pointCount, true);
        for(int i = 0; i < pointCount; i++)
        {
            ma_Point[i] = map.getPoint(ma_PointIndex[i]);
        }
    }
    
    public override string[] DataSaveMembers() {
        return new string[] {
            "ma_PointIndex",
            "m_RenderInfo",
            "m_ImportTag"
        };
    }
    public override void AfterLoading()
    {
    }

    /// <summary>
    /// Allocates every per-point array. mai_GeometryTriangleId must exist before cleanGeometryInfo
    /// fills it with -1.
    /// </summary>
    void SetPointCount(int pointCount, bool forSerializedData = false)
    {
        ma_Point = new Point[pointCount];
        if(!forSerializedData)
            m_RenderInfo = new RenderInfo(true,false,0,0);
        m_PathInfo = new PathInfo(pointCount);
        ma_Edge = new Edge[pointCount];
        // Two entries per point, one for each side: a quad gets 8 and a triangle gets 6.
        ma_GeometryVertexInfo = new int[2 * pointCount];
        int wallModifier = 1;
        // A quad is split into two triangles per side, so it needs 4 triangle slots; a triangle
        // needs 2.
        if(pointCount == 4)
            wallModifier = 2;

        mai_GeometryTriangleId = new int[wallModifier * 2];

        ma_FaceEdgeNormal = new Vector3[4];
        cleanGeometryInfo();
    }

    public void setImportTag(int importTag)
    {
        this.m_ImportTag = importTag;
    }
    public int getImportTag()
    {
        return this.m_ImportTag;
    }
    /// <summary>
    /// Counts distinct points by comparing every pair with ==. A later copy of an earlier point is
    /// marked as not unique. Example: points A,B,A,C leave indexes 0, 1 and 3 unique, so the result
    /// is 3.
    /// </summary>
    public int getUniquePointCount()
    {
        int pointCount = getPointCount();
        int counter = 0;
        int secondCounter = 0;
        bool[] unique = new bool[pointCount];
        for(counter=0;counter<pointCount;counter++)
        {
            unique[counter] = true;
        }
        for(counter=0;counter<pointCount;counter++)
        {
            for(secondCounter=counter+1;secondCounter<pointCount;secondCounter++)
            {
                if(ma_Point[counter] == ma_Point[secondCounter])
                {
                    unique[secondCounter] = false;
                }
            }
        }
        int totalUnique = 0;
        for(counter=0;counter<pointCount;counter++)
        {
            if(unique[counter])
                totalUnique++;
        }
        return totalUnique;
    }

    /// <summary>
    /// Returns true when duplicates exist, and then logs every point position.
    /// </summary>
    public bool checkPointUnicity()
    {
        int pointCount = getPointCount();
        bool anyError = false;
        int totalUnique = getUniquePointCount();
        if(totalUnique != pointCount)
        {
            string s = string.Empty;
            for(int i=0;i<pointCount;i++)
            {
                s = s + "Point " + i + ma_Point[i].getPos();
            }
            Debug.LogError("Face Error : only "+totalUnique+" instead of "+pointCount+". Details :"+s);
            anyError = true;
        }

        return anyError;
    }
    public Point getPoint(int i_Index) {
        return ma_Point[i_Index];
    }

    /// <summary>
    /// Crosses the edge direction with the side-0 face normal, which gives a unit vector in the
    /// face plane perpendicular to the edge. A missing endpoint gives a zero vector.
    /// </summary>
    public Vector3 computeEdgeNormal(int edgeId)
    {
        Point p1 = getEdgePoint(edgeId, 0);
        Point p2 = getEdgePoint(edgeId, 1);
        Vector3 normal = Vector3.zero;
        if(p1 != null && p2 != null)
        {
            normal = Vector3.Cross(p2.getPos()-p1.getPos(), getNormal(0));
        }
        normal.Normalize();
        return normal;
    }

    /// <summary>
    /// For each edge in order, the plane through its first point with the cooked normal is tested,
    /// using the position already moved by earlier edges. When the signed distance is at most the
    /// margin, the position is offset along the normal by (distance - margin), which is zero or
    /// negative. Example: distance 0.005 gives an offset of -0.015 along the normal. mBoolean
    /// reports whether any edge moved it. cook() must have run first.
    /// </summary>
    public BoolVector replacePosInSafeZone(Vector3 pos)
    {
        int edgeCount = getPointCount();        
        // current pos in safe zone
        BoolVector resultPos = new BoolVector(false, pos);
        for(int iEdge = 0; iEdge < edgeCount; iEdge++) {
            Vector3 normal = getCookedEdgeNormal(iEdge);
            Vector3 edgePos = getEdgePoint(iEdge, 0).getPos();
            // get distance
            float signedDistance = Utils.GetSignedDistanceToPlane(edgePos, normal, resultPos.mVector3);
            // verify inside guardrail
            bool bInside = signedDistance <= c_SafeZoneMargin;
            if(bInside) {
                Vector3 replacementDirection = normal;
                replacementDirection.Normalize();
                replacementDirection *= (signedDistance - c_SafeZoneMargin);
                resultPos.mVector3 += replacementDirection;
                resultPos.mBoolean = true;
            }
        }

        return resultPos;
    }
    
    /// <summary>
    /// Same edge-by-edge correction as replacePosInSafeZone, but each edge's guard rail grows with
    /// the PathInfo coefficient for this side and edge. Example: coefficient 0.5 and targetDistance
    /// 0.1 give max(0.02, 0.05) = 0.05, so a distance of 0.01 moves the position by -0.04 along the
    /// normal.
    /// </summary>
    public BoolVector replaceInTransitSafeZone(Vector3 pos, int side, float targetDistance)
    {
        int edgeCount = getPointCount();        
        // current pos in safe zone
        BoolVector resultPos = new BoolVector(false, pos);
        for(int iEdge = 0; iEdge < edgeCount; iEdge++) {
            Vector3 normal = getCookedEdgeNormal(iEdge);
            Vector3 edgePos = getEdgePoint(iEdge, 0).getPos();
            // get distance
            float signedDistance = Utils.GetSignedDistanceToPlane(edgePos, normal, resultPos.mVector3);
            // size modifier
            float transitMarginCoeff = m_PathInfo.getTransitMarginCoeff(side, iEdge);
            float guardRail =  Mathf.Max(c_SafeZoneMargin, transitMarginCoeff * targetDistance);
            // verify inside guardrail 
            bool bInside = signedDistance <= guardRail;
            if(bInside) {
                Vector3 replacementDirection = normal;
                replacementDirection.Normalize();
                replacementDirection *= (signedDistance - guardRail);
                resultPos.mVector3 += replacementDirection;
                resultPos.mBoolean = true;
            }
        }

        return resultPos;
    }

    /// <summary>
    /// Any point count other than 3 or 4 gives Vector3.zero.
    /// </summary>
    public Vector3 getCenter() {
        int pointCount = getPointCount();
        Vector3 center = Vector3.zero;
        if( pointCount == 4 ) {
            center = Utils.QuadCenterGet(ma_Point[0].getPos(),ma_Point[1].getPos(),ma_Point[2].getPos(),ma_Point[3].getPos() );
        }
        else if ( pointCount == 3 ) {
            center = Utils.TriangleCenterGet(ma_Point[0].getPos(),ma_Point[1].getPos(),ma_Point[2].getPos() );
        }
        return center;
    }

    public void swapPoint(int _firstPoint, int _secondPoint) {
        Point t_Point = ma_Point[_firstPoint];
        ma_Point[_firstPoint] = ma_Point[_secondPoint];
        ma_Point[_secondPoint] = t_Point;
    }

    /// <summary>
    /// Swapping points 0 and 1 reverses the winding, so getNormal(0) points the other way; a quad
    /// A,B,C,D becomes B,A,D,C. The render info is flipped to match. Cooked edges and normals are
    /// left unchanged here.
    /// </summary>
    public void flipGeo() {
        if( ma_Point != null )
        {
            int pointCount = getPointCount();
            if( pointCount == 3 ) {
                swapPoint(0,1);
            }
            else if ( pointCount == 4 ) {
                swapPoint(0,1);
                swapPoint(2,3);
            }
        }
        if(m_RenderInfo != null) {
            m_RenderInfo.flipInfo();
        }
    }

    /// <summary>
    /// Returns 0 to 3 unchanged and 0 for any other value.
    /// </summary>
    public static int getPointName(int i_Index) {
        int name = 0;
        switch(i_Index) {
            case 0 : 
                name = 0;
                break;
            case 1 : 
                name = 1;
                break;
            case 2 : 
                name = 2;
                break;
            case 3 : 
                name = 3;
                break;
        }
        return name;
    }

    /// <summary>
    /// Indexes are point positions. For a triangle, any pair that avoids index 3 counts; for a
    /// quad, only the diagonals 0-2 and 1-3 are rejected.
    /// </summary>
    public bool isEdge(int _fromPoint, int _toPoint) {
        bool ret = true;
        if( ma_Point.Length == 3 ) {
            if( _fromPoint == 3 ||_toPoint == 3 )
                ret = false;
        }
        else
        {
            if( _fromPoint == 0 && _toPoint == 2 ||
                _fromPoint == 2 && _toPoint == 0||
                _fromPoint == 1 && _toPoint == 3||
                _fromPoint == 3 && _toPoint == 1 ) {
                ret = false;
            }
        }
        return ret;
    }

    public RenderInfo getRenderInfo() {
        return m_RenderInfo;
    }

    public PathInfo getPathInfo() {
        return m_PathInfo;
    }

    public int getPointCount() {
        return ma_Point.Length;
    }
    /// <summary>
    /// Result is 0, 1 or 2 and scales the triangle and vertex counts.
    /// </summary>
    public int getVisibleSideCount() {
        int count=0;
        if( m_RenderInfo.visibleFrom(0) )
        {
            count++;
        }
        if( m_RenderInfo.visibleFrom(1) )
        {
           count++;
        }
        return count;
    }

    public bool isTriangleIdOwner(int i_TriangleIndex) {
        for( int i = 0; i < mai_GeometryTriangleId.Length; i++ ) {
            if( mai_GeometryTriangleId[i] == i_TriangleIndex ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first half of the slots maps to side 0 and the second half to side 1. An index that is
    /// not found also returns 0, so use isTriangleIdOwner to tell the cases apart.
    /// </summary>
    public int findSideByTriangleid(int i_TriangleIndex) {
        for( int i = 0; i < mai_GeometryTriangleId.Length; i++ ) {
            if( mai_GeometryTriangleId[i] == i_TriangleIndex ) {
                if( i < mai_GeometryTriangleId.Length / 2 ) {
                    return 0;
                }
                else {
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// i_TriangleId is the slot within one side and i_TriangleIndex is the stored value. Example:
    /// for a quad on side 1, slot 1 becomes array index 1 + 2 = 3.
    /// </summary>
    public void setGeometryInfo(int i_TriangleIndex, int _direction, int i_TriangleId) {
        int t_Id = i_TriangleId;
        if( _direction == 1 ) {
            t_Id += mai_GeometryTriangleId.Length / 2;
        }
        mai_GeometryTriangleId[t_Id] = i_TriangleIndex;
    }

    public void cleanGeometryInfo() {
        for( int i = 0; i < mai_GeometryTriangleId.Length; i++ ) {
            mai_GeometryTriangleId[i] = -1;
        }
    }

    /// <summary>
    /// A quad visible from both sides gives 2 * 2 = 4 triangles; getVertexCount gives 4 * 2 = 8
    /// vertices.
    /// </summary>
    public int getTriangleCount() {
        int ret = 0;
        int t_PointCount = ma_Point.Length;
        if( t_PointCount == 3 ) {
            ret = 1;
        }
        else if( t_PointCount == 4 ) {
            ret = 2;
        }
        return ret * getVisibleSideCount();
    }

    public int getVertexCount() {
        return ma_Point.Length * getVisibleSideCount();
    }


    public Vector2 getUV(int _pointName, int _direction) {
        return getUV(_pointName, _direction,
            m_RenderInfo.getTextureRotate(_direction), 
            m_RenderInfo.getTextureFlip(_direction));
    }

    /// <summary>
    /// Rotation moves the corner id forward by 0 to 3 steps; the largest sum is 3 + 3 = 6, so one
    /// subtraction of 4 wraps it. HFlip swaps 0↔1 and 2↔3, VFlip swaps 0↔3 and 1↔2, and HVFlip adds
    /// 2. Side 1 uses the same corners mirrored in u. Example: point 1 with Rotate90 becomes 2,
    /// HFlip turns it into 3, and side 0 gives (0,1).
    /// </summary>
    public Vector2 getUV(int _pointName, int _direction, TextureRotate _rotate, TextureFlip _flip) {
        Vector2 ret;
        int iRotateId = _pointName;

        switch(_rotate) {
            case TextureRotate.Rotate90 : 
                iRotateId++;
            break;
            case TextureRotate.Rotate180 : 
                iRotateId += 2;
            break;
            case TextureRotate.Rotate270 : 
                iRotateId += 3;
            break;
        }

        if(iRotateId > 3) {
            iRotateId -= 4;
        }

        switch(_flip) {
            case TextureFlip.HFlip :
                if(iRotateId % 2 != 0) {
                    iRotateId--;
                }
                else {
                    iRotateId++;
                }
                break;
            case TextureFlip.VFlip :
                iRotateId = 3 - iRotateId;
                break;
            case TextureFlip.HVFlip :
                iRotateId = (iRotateId + 2) % 4;
                break;
        }

        if( _direction == 0 ) {
            switch(iRotateId) {
                case 0 : 
                    ret = new Vector2(0.0f,0.0f);
                break;
                case 1 : 
                ret = new Vector2(1.0f,0.0f);
                break;
                case 2 : 
                ret = new Vector2(1.0f,1.0f);
                break;
                case 3 : 
                ret = new Vector2(0.0f,1.0f);
                break;
                default :
                    ret = Vector2.zero;
                break;
            }
        }
        else {
            switch(iRotateId) {
                case 0 : 
                    ret = new Vector2(1.0f,0.0f);
                break;
                case 1 : 
                    ret = new Vector2(0.0f,0.0f);
                break;
                case 2 : 
                    ret = new Vector2(0.0f,1.0f);
                break;
                case 3 : 
                    ret = new Vector2(1.0f,1.0f);
                break;
                default :
                    ret = Vector2.zero;
                break;
            }
        }
        return ret;
    }

    public void debugDrawEdgesNormals(MapRenderer mapRenderer, Color color)
    {
        int edgeCount = getPointCount();
        for(int iEdge = 0 ; iEdge < edgeCount; iEdge++)
        {
            Vector3 edgeCenter = getEdgeCenter(iEdge);
            edgeCenter = mapRenderer.transform.TransformPoint(edgeCenter);
            Vector3 edgeNormal = computeEdgeNormal(iEdge);
            edgeNormal = mapRenderer.transform.TransformDirection(edgeNormal);
            Debug.DrawRay(edgeCenter, edgeNormal, color);
        }
    }

    /// <summary>
    /// For each edge and side, draws a line parallel to the edge, offset against the edge normal by
    /// coefficient * targetDistance and lifted 0.1 along that side's normal so the two sides do not
    /// overlap. It uses freshly computed edge normals, not the cooked ones.
    /// </summary>
    public void debugDrawTransitCoeffMargins(MapRenderer mapRenderer, Color color, float targetDistance)
    {
        int edgeCount = getPointCount();
        Vector3[] sideNormals = new Vector3[2];
        sideNormals[0] = mapRenderer.transform.TransformDirection(getNormal(0));
        sideNormals[1] = mapRenderer.transform.TransformDirection(getNormal(1));
        for(int iEdge = 0 ; iEdge < edgeCount; iEdge++)
        {
            Vector3 edgeNormal = mapRenderer.transform.TransformDirection(computeEdgeNormal(iEdge));

            Vector3 edgePos1 = mapRenderer.transform.TransformPoint(getEdgePoint(iEdge, 0).getPos());
            Vector3 edgePos2 = mapRenderer.transform.TransformPoint(getEdgePoint(iEdge, 1).getPos());
            for(int iSide = 0; iSide < 2; iSide++)
            {
                float transitMarginCoeff = m_PathInfo.getTransitMarginCoeff(iSide, iEdge);
                Vector3 length = -edgeNormal * transitMarginCoeff * targetDistance;
                Vector3 start = edgePos1 + length + sideNormals[iSide] * 0.1f;
                Vector3 end = edgePos2 + length + sideNormals[iSide] * 0.1f;
                Debug.DrawLine(start, end, color);
            }
        }
    }

    public Vector3 getEdgeCenter(int edgeId)
    {
        Point p1 = getEdgePoint(edgeId, 0);
        Point p2 = getEdgePoint(edgeId, 1);
        Vector3 center = Vector3.zero;
        if(p1 != null && p2 != null)
        {
            // Midpoint of the edge; a missing endpoint leaves Vector3.zero.
            center = (p2.getPos() - p1.getPos()) / 2.0f + p1.getPos();
        }
        return center;
    }
    public void debugDrawNormal(MapRenderer mapRenderer,int side, Color color) {
        Vector3 center = getCenter();
        center = mapRenderer.gameObject.transform.TransformPoint(center);
        Vector3 normal = getNormal(side);
        normal = mapRenderer.gameObject.transform.TransformDirection(normal);
        Debug.DrawRay(center, normal, color);
    }

    /// <summary>
    /// Uses only points 0, 1 and 2, so a quad's fourth point does not affect the result. Side 1
    /// swaps the cross operands and so gives the exact opposite normal. Collinear points give a
    /// zero vector.
    /// </summary>
    public Vector3 getNormal(int _direction) {
        Vector3 normal = Vector3.zero;
        if( _direction == 0 ) {
            normal = Vector3.Cross((ma_Point[1].getPos() - ma_Point[0].getPos()), (ma_Point[2].getPos() - ma_Point[0].getPos()));
        }
        else {
            normal = Vector3.Cross((ma_Point[2].getPos() - ma_Point[0].getPos()),(ma_Point[1].getPos() - ma_Point[0].getPos()));
        }
        normal.Normalize();
        return normal;
    }

    public Vector4 getPlane(int _direction) {
        Vector3 normal = getNormal(_direction);
        normal.Normalize();
        Vector3 vector0 = ma_Point[0].getPos();
        // d = -dot(normal, point0), so dot(normal, p) + d is 0 for every point p on the plane.
        float d = -(vector0.x * normal.x) - (vector0.y * normal.y) - (vector0.z * normal.z);
        Vector4 finalResult = new Vector4();
        finalResult.x = normal.x;
        finalResult.y = normal.y;
        finalResult.z = normal.z;
        finalResult.w = d;
        return finalResult;
    }

    /// <summary>
    /// Without an atlas the result is false.
    /// </summary>
    public bool testFlag(int side, TextureFlag flag, TextureAtlas textureAtlas)
    {
        bool resultFlag = false;
        if(textureAtlas != null)
        {
            int textureId = m_RenderInfo.getTextureId(side);
            resultFlag = textureAtlas.testTextureFlag(textureId, flag);
        }
        return resultFlag;
    }
    /// <summary>
    /// Side-major layout. Example: a quad's point 2 on side 1 maps to 1 * 4 + 2 = 6.
    /// </summary>
    public int getVertexInfoIndex(int i_PointName, int i_Side) {
        return i_Side * ma_Point.Length + i_PointName;
    }
    public void setVertexInfo(int _pointName, int _side, int i_VertexId) {
        int t_Index=getVertexInfoIndex(_pointName,_side);
        ma_GeometryVertexInfo[t_Index] = i_VertexId;
    }
    /// <summary>
    /// The argument order is (side, point), the reverse of setVertexInfo.
    /// </summary>
    public int getVertexInfo(int _side, int _pointName) {
        int t_Index = getVertexInfoIndex(_pointName,_side);
        return ma_GeometryVertexInfo[t_Index];
    }

    /// <summary>
    /// Edge numbers are cast to CardinalDirection here; cook() builds edge i from points i and i+1.
    /// </summary>
    public Point getEdgePoint(int _edge, int _iPoint) {
        return getEdgePoint((CardinalDirection)_edge, _iPoint);
    }

    /// <summary>
    /// North is points 0→1 and East is 1→2. South is 2→0 on a triangle and 2→3 on a quad, and West
    /// is 3→0 on a quad only. A triangle's West, or an unknown direction, returns null with a
    /// logged warning.
    /// </summary>
    public Point getEdgePoint(CardinalDirection _edge, int _iPoint)
    {
        Point edgePoint = null;
        int index = -1;
        int pointCount = ma_Point.Length;
        if(pointCount != 3 && pointCount != 4)
        {
            Debug.LogError("getEdgePoint : face has "+pointCount+" points");
        }
        if(_edge == CardinalDirection.North)
        {
          if(_iPoint == 0)
          {
            index = 0;
          }
          else
          {
            index = 1;
          }
        }
        else if(_edge == CardinalDirection.East)
        {
          if(_iPoint == 0)
          {
            index = 1;
          }
          else
          {
            index = 2;
          }
        }
        else if(_edge == CardinalDirection.South)
        {
            if(pointCount == 3)
            {
                if(_iPoint == 0)
                {
                    index = 2;
                }
                else
                {
                    index = 0;
                }
            }
            else if(pointCount == 4)
            {
                if(_iPoint == 0)
                {
                    index = 2;
                }
                else
                {
                    index = 3;
                }
            }
        }
        else if(_edge == CardinalDirection.West)
        {
            if(pointCount == 4)
            {
                if(_iPoint == 0)
                {
                    index = 3;
                }
                else
                {
                    index = 0;
                }
            }
        }
        else
        {
            Debug.LogError("getEdgePoint ERROR : given CardinalDirection is NOT a cardinal direction, it's some kind of shitty int that means nothing");
        }

        if(index != -1)
        {
            if(index < pointCount)
            {
              edgePoint = ma_Point[index];
            }
            else
            {
                Debug.LogError("GetEdgePoint is out of bounds");
            }
        }
        if(edgePoint == null)
        {
            Debug.LogWarning("get Edge Point " + _edge + " / " + _iPoint + " index " + index + " returns null ");
        }

        return edgePoint;
    }

    /// <summary>
    /// Matches the two points in either order.
    /// </summary>
    public bool edgeMatches(CardinalDirection _edge, Point _edgeA, Point _edgeB)
    {
        Point ep1 = getEdgePoint(_edge, 0);
        Point ep2 = getEdgePoint(_edge, 1);
        bool ret = (ep1 == _edgeA && ep2 == _edgeB) ||
                   (ep1 == _edgeB && ep2 == _edgeA);
        return ret;
    }

    /// <summary>
    /// Tests only the edges that exist for the current point count; any other count returns false.
    /// </summary>
    public bool hasEdge(Point _edgeA, Point _edgeB)
    {
        if( ma_Point.Length == 3 )
        {
            return (
                edgeMatches(CardinalDirection.North, _edgeA, _edgeB) ||
                edgeMatches(CardinalDirection.East,  _edgeA, _edgeB) ||
                edgeMatches(CardinalDirection.South, _edgeA, _edgeB));
        }
        else if(ma_Point.Length == 4)
        {
            return (
                edgeMatches(CardinalDirection.North, _edgeA, _edgeB) ||
                edgeMatches(CardinalDirection.East,  _edgeA, _edgeB) ||
                edgeMatches(CardinalDirection.South, _edgeA, _edgeB) ||
                edgeMatches(CardinalDirection.West,  _edgeA, _edgeB));
        }
        return false;
    }

    /// <summary>
    /// Returns null before cook() has run or when the index is past the edge array.
    /// </summary>
    public Edge getEdge(int direction)
    {
        if(ma_Edge != null && ma_Edge.Length > direction)
        {
            return ma_Edge[direction];
        }
        return null;
    }

    public Edge getEdge(CardinalDirection direction)
    {
        return getEdge((int)direction);
    }

    /// <summary>
    /// Searches point1's own edge list, which every face touching that point adds to, so an edge
    /// created by a neighbouring face is found and shared.
    /// </summary>
    public Edge getEdge(Point point1, Point point2)
    {
        int edgeCount = point1.getEdgeCount();
        for(int edgeCounter=0;edgeCounter<edgeCount;edgeCounter++)
        {
            Edge currentEdge = point1.getEdge(edgeCounter);
            if(currentEdge.matches(point1,point2))
            {
                return currentEdge;
            }
        }
        return null;
    }

    public Vector3 getCookedEdgeNormal(int edgeId)
    {
        return ma_FaceEdgeNormal[edgeId];
    }

    /// <summary>
    /// Returns the first point, in winding order, that is neither argument: the opposite corner of
    /// a triangle, or the first of the two remaining corners of a quad.
    /// </summary>
    public Point getPointOutsideOfEdge(Point point1, Point point2)
    {
        if(ma_Point != null)
        {
            int pointCount = ma_Point.Length;
            for(int counter = 0;counter < pointCount;counter++)
            {
                Point point = ma_Point[counter];
                if(point != point1 &&
                   point != point2)
                {
                    return point;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps scanning after a match, so the last matching edge in point1's list is returned.
    /// </summary>
    public Edge getEdge(Point point1)
    {
        Edge foundEdge = null;
        int edgeCount = point1.getEdgeCount();
        for(int edgeCounter=0;edgeCounter<edgeCount;edgeCounter++)
        {
            Edge currentEdge = point1.getEdge(edgeCounter);
            if(currentEdge.matches(point1))
            {
                foundEdge = currentEdge;
            }
        }
        return foundEdge;
    }

    /// <summary>
    /// The edge is registered on both points so that a later search starting from either one finds
    /// it.
    /// </summary>
    public Edge addEdge(Point point1, Point point2)
    {
        Edge newEdge = new Edge(point1, point2);
        point1.addEdge(newEdge);
        point2.addEdge(newEdge);
        return newEdge;
    }

    public Edge getOrAddEdge(Point point1, Point point2)
    {
        Edge edge = getEdge(point1, point2);
        if(edge == null)
            edge = addEdge(point1,point2);
        return edge;
    }

    /// <summary>
    /// Links this face to the shared edge; the edge's face references are what the neighbour
    /// queries count.
    /// </summary>
    public Edge updateEdgeFaceRef(Point point1, Point point2)
    {
        Edge edge = getOrAddEdge(point1, point2);
        edge.addFaceReference(this);
        return edge;
    }

    /// <summary>
    /// Each edge contributes its face references minus this face, so a face sharing two edges with
    /// this one is counted twice. Example: two edges each shared with one other face give 2.
    /// </summary>
    public int getNeighbourFaceCount()
    {
        int count = 0;
        if(ma_Edge != null)
        {
            int edgeCount = ma_Edge.Length;
            for(int iEdge=0;iEdge<edgeCount;iEdge++)
            {
                if(ma_Edge[iEdge] != null)
                {
                    count += (ma_Edge[iEdge].getFaceReferenceCount() - 1);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Walks the edges and adds up each edge's other-face count until the running total passes
    /// rank. Example: counts 0, 2 and 1 with rank 2 reach totals 0, 2 and 3, so inner rank 0 is
    /// taken from edge 2. Every edge entry is dereferenced, so cook() must have run; a rank past
    /// the total returns null.
    /// </summary>
    public Face getNeighbourFace(int rank)
    {
        Face face = null;
        int edgeCount = ma_Edge.Length;
        int offset = 0;
        int offsetP = 0;
        bool found = false;
        for(int ie = 0;ie < edgeCount && !found;ie++)
        {
            offsetP = offset + (ma_Edge[ie].getFaceReferenceCount() - 1);
            if(offsetP > rank)
            {
                int innerRank = rank - offset;
                face = ma_Edge[ie].getFaceReference(innerRank, this);
                found = true;
            }
            offset = offsetP;
        }
        return face;
    }

    /// <summary>
    /// Clears only this face's edge references; the cooked normals and the face references stored
    /// on the edges stay as they are.
    /// </summary>
    public void cleanCookedData()
    {
        int edgeCount = ma_Edge.Length;
        for(int iEdge=0;iEdge<edgeCount;iEdge++)
        {
            ma_Edge[iEdge] = null;
        }
    }

    /// <summary>
    /// Builds edges 0-1, 1-2, 2-0 for a triangle and 0-1, 1-2, 2-3, 3-0 for a quad, in the same
    /// order as getEdgePoint. Each edge normal is computed from the point positions at the time of
    /// the call, so this must run again after points move.
    /// </summary>
    public void cook()
    {
       int pointCount = ma_Point.Length;
       for(int iPoint = 0; iPoint < pointCount; iPoint++)
       {
           int iPointNext = (iPoint + 1) % pointCount;
           ma_Edge[iPoint] = updateEdgeFaceRef(ma_Point[iPoint],ma_Point[iPointNext]);
           ma_FaceEdgeNormal[iPoint] = computeEdgeNormal(iPoint);
       }
    }
}
