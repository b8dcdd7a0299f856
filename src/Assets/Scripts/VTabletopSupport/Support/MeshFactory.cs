/*
 * Builds the procedural meshes and box colliders for tabletop pieces: a flat map square or
 * rectangle, round miniature bases, rounded-corner standee cards, hollow token bases with a
 * separate face disc, and a standee outline traced from a portrait's pixels. Size-dependent shapes
 * scale their radius by SizeFromSizeCategory. Each card width is derived from the base so the
 * card's bottom corners touch the edge of the base's flat top. The per-size getters check a
 * dictionary keyed by size category; on a miss they call a private Create method, which adds the
 * finished mesh under that key. Each size is therefore built once per factory, and the same Mesh
 * instance is returned afterwards. CreateMapRect and CreateMiniatureSilhouette instead build a new
 * mesh on every call and keep no reference to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DraleVik.ExtensionMethods;
using ZalraDor;

/// <summary>
/// Holds one lazily built map square plus four per-size caches. All of them are per instance, so
/// two factories build their own copies. Meshes handed out from the caches are shared, so changing
/// one returned mesh changes it for every caller of that size.
/// </summary>
public class MeshFactory
: IMeshFactory
{
    /// <summary>
    /// Submesh indices used by SetTriangles for cards and silhouettes. Submesh 0 carries the front
    /// face together with every edge, rim and cap strip, and submesh 1 only the back face, so a
    /// renderer's first material paints the front and sides and its second paints the back.
    /// </summary>
    public const int CardFrontIndex = 0;
    public const int CardBackIndex = 1;

    /// <summary>
    /// Base radius at size category 1. Meshes and colliders multiply it by SizeFromSizeCategory, so
    /// category 2 gives 0.96 and category 0 gives 0.24.
    /// </summary>
    public const double MiniBaseRadius = 0.48;
    const double MiniBaseThickness = 0.12;
    /// <summary>
    /// The base's top edge is a quarter-circle of radius 0.048, traced in MiniBaseRoundSegments
    /// steps. The flat top disc therefore ends at radius R − 0.048, and the vertical side starts at
    /// height 0.12 − 0.048 = 0.072.
    /// </summary>
    const double MiniBaseRoundRadius = 0.048;
    /// <summary>
    /// Number of slices around the circle; 48 gives 7.5-degree steps.
    /// </summary>
    const int MiniBaseSegments = 48;
    const int MiniBaseRoundSegments = 5;
    const double MiniBaseTopRadius = MiniBaseRadius - MiniBaseRoundRadius;
    const double MiniBaseSideHeight = MiniBaseThickness - MiniBaseRoundRadius;
    /// <summary>
    /// Collider side length per unit of size. At category 1 the box is 0.85 wide and deep, while
    /// the base disc is 0.96 across.
    /// </summary>
    const double MiniBaseColliderSize = 0.85;

    const double MiniCardHalfWidth = 0.428544;
    const double MiniTallAspectRatio = 0.75;
    const double MiniCardHeight = 1.142784;                         //MiniCardHalfWidth / MiniTallAspectRatio * 2;
    const double MiniCardRadius = 0.2;
    const double MiniCardLeftU = 0.125;
    const double MiniCardRightU = 1.0 - MiniCardLeftU;              //0.875;
    const double MiniCardCentrePaneLeftU = 0.3000112007168459;
    const double MiniCardCentrePaneRightU = 0.6999887992831542;
    const double MiniCardCentrePaneTopV = 0.8249887992831542;
    const double MiniCardCentrePaneHalfWidth = 0.22854399999999997;
    const double MiniCardCentrePaneTop = 0.9427840000000001;
    const double MiniCardThickness = 0.04;
    const double MiniCardHalfThickness = 0.02;
    /// <summary>
    /// Declared as a double, so i / MiniCardSegments in CreateMiniatureCard divides in floating
    /// point. A value of 6 gives 15-degree steps and five interior vertices per rounded corner.
    /// </summary>
    const double MiniCardSegments = 6;
    const double MiniCardCornerU = 0.3000112007168459;
    /// <summary>
    /// 0.12 + 1.142784 = 1.262784, built from the fixed constants and so the same for every size
    /// category.
    /// </summary>
    public const float MiniTotalHeight = (float)(MiniBaseThickness + MiniCardHeight);

    /// <summary>
    /// Token bases share the miniature base's radius and thickness, which lets AddTokenCollider
    /// reuse the base collider. The token top is a dish whose floor sits at TokenInsetHeight, 0.03,
    /// below a rim at 0.12.
    /// </summary>
    const double TokenRadius = 0.48;
    public const double TokenThickness = MiniBaseThickness;
    const double TokenRoundRadius = 0.048;
    const int TokenSegments = 48;
    const int TokenRoundSegments = 5;
    const double TokenTopRadius = TokenRadius - TokenRoundRadius;
    const double TokenBaseSideHeight = TokenThickness - TokenRoundRadius;
    const double TokenInset = 0.09;
    const double TokenInsetHeight = 0.03;

    /// <summary>
    /// Built on the first read of MapSquare and then kept for the factory's lifetime.
    /// </summary>
    Mesh mapSquare;
    /// <summary>
    /// Size-category caches. Each Create method adds to its own dictionary, and Dictionary.Add
    /// throws on a repeated key. Those methods are reached only through getters that have first
    /// missed in TryGetValue.
    /// </summary>
    Dictionary<int, Mesh> miniatureBases;
    Dictionary<int, Mesh> miniatureCards;
    Dictionary<int, Mesh> tokenBases;
    Dictionary<int, Mesh> tokenFaces;

    public MeshFactory()
    {
        miniatureBases = new Dictionary<int, Mesh>();
        miniatureCards = new Dictionary<int, Mesh>();
        tokenBases = new Dictionary<int, Mesh>();
        tokenFaces = new Dictionary<int, Mesh>();
    }

    /// <summary>
    /// Lazily builds the unit quad on first access; every caller then shares the single instance.
    /// </summary>
    public Mesh MapSquare
    {
        get
        {
            if (mapSquare == null)
            {
                CreateMapSquare();
            }

            return mapSquare;
        }
    }

    /// <summary>
    /// Returns the category-1 radius, not scaled by any size category.
    /// </summary>
    public double MiniatureBaseRadius
    {
        get
        {
            return MeshFactory.MiniBaseRadius;
        }
    }

    /// <summary>
    /// Unscaled thickness; the base is equally thick for every size category.
    /// </summary>
    public double MiniatureBaseThickness
    {
        get
        {
            return MeshFactory.MiniBaseThickness;
        }
    }

    /// <summary>
    /// Cache lookup. On a miss, CreateMiniatureBase stores the new mesh under size and the indexer
    /// then reads it back, so a second call with the same size skips construction.
    /// </summary>
    public Mesh MiniatureBase(int size)
    {
        Mesh result;
        if (!miniatureBases.TryGetValue(size, out result))
        {
            CreateMiniatureBase(size);
            result = miniatureBases[size];
        }

        return result;
    }

    /// <summary>
    /// Adds a box collider sized from the base constants rather than from the mesh. At category 2
    /// the factor is 2, giving a box 1.7 wide, 0.12 tall and 1.7 deep; category 0 gives 0.425 by
    /// 0.12 by 0.425. Thickness does not scale with size.
    /// </summary>
    public void AddMiniatureBaseCollider(GameObject miniBase, int sizeCategory)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        BoxCollider boxCollider = miniBase.AddComponent<BoxCollider>();
        // Centring at half the thickness makes the box run from y = 0 to y = 0.12, matching the
        // base mesh, whose bottom sits at the object's origin.
        boxCollider.center = new Vector3(0f, (float)MiniBaseThickness / 2f, 0f);
        boxCollider.size = new Vector3(
            (float)(MeshFactory.MiniBaseColliderSize * groundImpactOfSize),
            (float)MiniBaseThickness,
            (float)(MeshFactory.MiniBaseColliderSize * groundImpactOfSize));
    }

    /// <summary>
    /// Same cache pattern as MiniatureBase, backed by miniatureCards and CreateMiniatureCard.
    /// </summary>
    public Mesh MiniatureCard(int size)
    {
        Mesh result;
        if (!miniatureCards.TryGetValue(size, out result))
        {
            CreateMiniatureCard(size);
            result = miniatureCards[size];
        }

        return result;
    }

    /// <summary>
    /// Repeats the card sizing from CreateMiniatureCard without building a mesh. At category 1 the
    /// base radius is 0.48 and the flat-top radius 0.432. The half-width is sqrt(0.432² − 0.02²) ≈
    /// 0.43154, and the height is 0.86307 / 0.75 ≈ 1.1508.
    /// </summary>
    public static float MiniatureCardHeightForSizeCategory(int sizeCategory)
    {
        double baseRadius = MiniBaseRadius * MeshFactory.SizeFromSizeCategory(sizeCategory);
        double miniBaseTopRadius = baseRadius - MiniBaseRoundRadius;

        // The card is 0.04 thick and centred on z = 0, so its bottom corners sit at (±halfWidth,
        // ±0.02). Choosing halfWidth = cos(asin(0.02 / r)) × r puts those corners exactly on the
        // circle of radius r. A flat-top radius below 0.02 would push the asin argument past 1 and
        // yield NaN.
        double checkAngle = Math.Asin(MiniCardHalfThickness / miniBaseTopRadius);
        double checkTopHalfWidth = Math.Cos(checkAngle) * miniBaseTopRadius;
        double checkTopHeight = checkTopHalfWidth * 2d / MiniTallAspectRatio;
        return (float)checkTopHeight;
    }
    /// <summary>
    /// Builds the card's box from the same derived width and height, then shrinks it. At category 1
    /// the height becomes 1.1508 × 0.98 ≈ 1.1278 and the width 0.86307 × 0.95 ≈ 0.8199. The box
    /// keeps the card's full 0.04 thickness, stands on y = 0 and is not offset in x or z.
    /// </summary>
    public void AddMiniatureCardCollider(GameObject miniCard, int sizeCategory)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        BoxCollider boxCollider = miniCard.AddComponent<BoxCollider>();

        double baseRadius = MiniBaseRadius * groundImpactOfSize;
        double miniBaseTopRadius = baseRadius - MiniBaseRoundRadius;

        double checkAngle = Math.Asin(MiniCardHalfThickness / miniBaseTopRadius);
        double checkTopHalfWidth = Math.Cos(checkAngle) * miniBaseTopRadius;
        double checkTopHeight = checkTopHalfWidth * 2d / MiniTallAspectRatio;
        double checkShrunkHeight = checkTopHeight * 0.98;
        double checkShrunkWidth = checkTopHalfWidth * 2d * 0.95;
        boxCollider.center = new Vector3(0f, (float)(checkShrunkHeight * 0.5), 0f);
        boxCollider.size = new Vector3((float)checkShrunkWidth, (float)checkShrunkHeight, (float)MiniCardThickness);
    }
    /// <summary>
    /// Computes per-vertex tangents from positions, UVs and normals for normal-mapped shading. The
    /// mesh must already have its triangles, vertices, uv and normals assigned. Each triangle's
    /// UV-space axes are summed onto its three vertices, then each sum is made perpendicular to the
    /// vertex normal and given a handedness sign in w.
    /// </summary>
    void CalculateMeshTangents(Mesh mesh)
    {
        //speed up math by copying the mesh arrays
        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;

        //variable definitions
        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;

        // tan1 accumulates each vertex's direction of increasing U, and tan2 its direction of
        // increasing V, summed over every triangle that uses the vertex.
        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];

        Vector4[] tangents = new Vector4[vertexCount];

        // Steps through the index list three at a time, one triangle per pass. triangleCount is
        // the index count, so a two-triangle quad runs a = 0 and a = 3.
        for (long a = 0; a < triangleCount; a += 3)
        {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            // Inverse of the UV determinant. A triangle whose UVs are collinear makes the
            // determinant zero, and float division then gives infinity rather than an exception.
            float r = 1.0F / (s1 * t2 - s2 * t1);

            // Solving the 2×2 UV system for the triangle's edge vectors gives sdir, the
            // object-space direction of +U, and tdir, the direction of +V, both scaled by r.
            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            // Adding rather than overwriting means a vertex shared by several triangles ends up
            // with the sum of their directions, which the second loop normalises.
            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;

            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }

        // Second pass, once per vertex, turning the accumulated sums into unit tangents.
        for (long a = 0; a < vertexCount; ++a)
        {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            // Normalises n and replaces t with its normalised component perpendicular to n, so the
            // stored tangent lies in the surface.
            Vector3.OrthoNormalize(ref n, ref t);
            tangents[a].x = t.x;
            tangents[a].y = t.y;
            tangents[a].z = t.z;

            // w is −1 when the cross of normal and tangent points away from the accumulated +V
            // direction, which marks UVs mirrored at that vertex, and +1 otherwise.
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0F) ? -1.0F : 1.0F;
        }

        // One tangent per vertex, assigned in a single call.
        mesh.tangents = tangents;
    }
    /// <summary>
    /// Same cache pattern as MiniatureBase, for the hollow token body.
    /// </summary>
    public Mesh TokenBase(int size)
    {
        Mesh result;
        if (!tokenBases.TryGetValue(size, out result))
        {
            CreateTokenBase(size);
            result = tokenBases[size];
        }

        return result;
    }

    /// <summary>
    /// Same cache pattern, for the flat textured disc laid over the token's dish.
    /// </summary>
    public Mesh TokenFace(int size)
    {
        Mesh result;
        if (!tokenFaces.TryGetValue(size, out result))
        {
            CreateTokenFace(size);
            result = tokenFaces[size];
        }

        return result;
    }

    /// <summary>
    /// Token radius and thickness equal the miniature base's, so the base's box collider fits the
    /// token too.
    /// </summary>
    public void AddTokenCollider(GameObject tokenBase, int size)
    {
        this.AddMiniatureBaseCollider(tokenBase, size);
    }

    /// <summary>
    /// Builds a new, uncached quad on the XZ plane at y = 0, covering width by height from the
    /// local origin; area.x and area.y are ignored. UVs run 0 to 1 across the whole rect, so a
    /// texture stretches to fit, and tangents are computed. For Rect(5, 5, 3, 2) the corners are
    /// (0,0,0), (3,0,0), (3,0,2) and (0,0,2).
    /// </summary>
    public Mesh CreateMapRect(Rect area)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uv = new List<Vector2>();
        Mesh result = new Mesh();

        // vertexCount tracks the index the next vertex will receive. Each block adds one position,
        // normal and uv, keeping the three lists aligned index for index.
        int vertexCount = 0;

        vertices.AddVector3(area.width, 0f, area.height);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(1, 1);
        int topRightIndex = vertexCount++;

        vertices.AddVector3(area.width, 0f, 0f);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(1, 0);
        int bottomRightIndex = vertexCount++;

        vertices.AddVector3(0f, 0f, 0f);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(0, 0);
        int bottomLeftIndex = vertexCount++;

        vertices.AddVector3(0f, 0f, area.height);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(0, 1);
        int topLeftIndex = vertexCount++;

        // Two triangles split the quad along the top-right to bottom-left diagonal, both listed in
        // the same rotational order.
        triangles.AddTriangle(topRightIndex, bottomRightIndex, bottomLeftIndex);
        triangles.AddTriangle(topRightIndex, bottomLeftIndex, topLeftIndex);

        // Vertices are assigned before the other arrays because Unity checks uv, normal and index
        // arrays against the current vertex count.
        result.vertices = vertices.ToArray();
        result.uv = uv.ToArray();
        result.normals = normals.ToArray();
        result.triangles = triangles.ToArray();
        result.RecalculateBounds();
        // Tangents read the normals and uv from the mesh, so this call has to come after those
        // assignments.
        CalculateMeshTangents(result);
        return result;
    }

    /// <summary>
    /// Same construction as CreateMapRect for a 1 by 1 quad, stored in mapSquare instead of being
    /// returned.
    /// </summary>
    private void CreateMapSquare()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uv = new List<Vector2>();
        Mesh result = new Mesh();

        int vertexCount = 0;

        vertices.AddVector3(1f, 0f, 1f);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(1, 1);
        int topRightIndex = vertexCount++;

        vertices.AddVector3(1f, 0f, 0f);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(1, 0);
        int bottomRightIndex = vertexCount++;

        vertices.AddVector3(0f, 0f, 0f);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(0, 0);
        int bottomLeftIndex = vertexCount++;

        vertices.AddVector3(0f, 0f, 1f);
        normals.AddVector3(0, 1, 0);
        uv.AddVector2(0, 1);
        int topLeftIndex = vertexCount++;

        triangles.AddTriangle(topRightIndex, bottomRightIndex, bottomLeftIndex);
        triangles.AddTriangle(topRightIndex, bottomLeftIndex, topLeftIndex);

        result.vertices = vertices.ToArray();
        result.uv = uv.ToArray();
        result.normals = normals.ToArray();
        result.triangles = triangles.ToArray();
        result.RecalculateBounds();
        CalculateMeshTangents(result);
        mapSquare = result;
    }

    /// <summary>
    /// Builds a solid disc: a flat top at y = 0.12, a rounded quarter-circle edge, a vertical side
    /// down to y = 0 and a flat bottom. Each band has its own vertices so normals stay sharp where
    /// bands meet. Slice 0 is placed on +Z before the loop, the loop adds slices 1 to 47, and the
    /// closing triangles join slice 47 back to slice 0. Each slice adds 8 vertices and 14
    /// triangles, for 386 vertices and 672 triangles in all; no uv or tangents are set.
    /// </summary>
    private void CreateMiniatureBase(int sizeCategory)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();
        Mesh result = new Mesh();

        int vertexCount = 0;

        // Category 1 gives topRadius 0.48 and edgeRadius 0.432. The rounding radius does not
        // scale, so category 0 gives 0.24 and 0.192.
        double topRadius = MiniBaseRadius * groundImpactOfSize;
        double edgeRadius = topRadius - MiniBaseRoundRadius;

        // Top centre
        vertices.AddVector3(0.0, MiniBaseThickness, 0.0);
        normals.AddVector3(0.0, 1.0, 0.0);
        int topCentreIndex = vertexCount++;

        // Top first corner
        vertices.AddVector3(0.0, MiniBaseThickness, edgeRadius);
        normals.AddVector3(0.0, 1.0, 0.0);
        int topFirstIndex = vertexCount++;

        // The Last indices carry the previous slice's vertices into each loop pass so each new
        // slice can be stitched to the one before.
        int topLastIndex = topFirstIndex;

        // Side vertices repeat positions used by other bands but carry horizontal normals, keeping
        // the side's shading separate from the rounded edge and the bottom.
        vertices.AddVector3(0.0, MiniBaseSideHeight, topRadius);
        normals.AddVector3(0.0, 0.0, 1.0);
        int sideFirstTopIndex = vertexCount++;

        vertices.AddVector3(0.0, 0.0, topRadius);
        normals.AddVector3(0.0, 0.0, 1.0);
        int sideFirstBottomIndex = vertexCount++;

        int sideLastTopIndex = sideFirstTopIndex;
        int sideLastBottomIndex = sideFirstBottomIndex;

        // Rounded corner first
        int[] roundCornerTopIndices = new int[MiniBaseRoundSegments];
        // Entry 0 of the arc reuses the flat top's rim vertex, whose upward normal equals the
        // arc's normal at angle 0. The arc's end at 90 degrees is the side's top vertex, so only
        // entries 1 to 4 are new vertices.
        roundCornerTopIndices[0] = topFirstIndex;
        // With 5 round segments the interior angles are 18, 36, 54 and 72 degrees. At angle 0 the
        // formula gives (edgeRadius, 0.12) and at 90 it gives (topRadius, 0.072), matching the rim
        // and side vertices.
        for (int i = 1; i < MiniBaseRoundSegments; i++)
        {
            double theta = (Math.PI / 2) * i / MiniBaseRoundSegments;
            double z = edgeRadius + (MiniBaseRoundRadius * Math.Sin(theta));
            double y = MiniBaseSideHeight + (MiniBaseRoundRadius * Math.Cos(theta));
            vertices.AddVector3(0.0, y, z);
            normals.AddVector3(0.0, Math.Cos(theta), Math.Sin(theta));
            roundCornerTopIndices[i] = vertexCount++;
        }

        // Working copy: previousTopIndices is overwritten slice by slice, while
        // roundCornerTopIndices keeps slice 0's arc for the final seam.
        int[] previousTopIndices = new int[MiniBaseRoundSegments];
        for (int i = 0; i < MiniBaseRoundSegments; i++)
        {
            previousTopIndices[i] = roundCornerTopIndices[i];
        }

        // Bottom
        vertices.AddVector3(0.0, 0.0, 0.0);
        normals.AddVector3(0.0, -1.0, 0.0);
        int bottomCentreIndex = vertexCount++;

        // The bottom rim repeats the side's bottom position with a downward normal, giving the
        // underside its own flat shading.
        vertices.AddVector3(0.0, 0.0, topRadius);
        normals.AddVector3(0.0, -1.0, 0.0);
        int bottomFirstIndex = vertexCount++;

        int bottomLastIndex = bottomFirstIndex;

        // Slices 1 to 47 at 7.5-degree steps. u = sin and v = cos, so slice 12 (90 degrees) lies
        // on +X.
        for (int segment = 1; segment < MiniBaseSegments; segment++)
        {
            // Top
            double theta = Math.PI * 2 * segment / MiniBaseSegments;
            double u = Math.Sin(theta);
            double v = Math.Cos(theta);
            double x = edgeRadius * u;
            double z = edgeRadius * v;

            vertices.AddVector3(x, MiniBaseThickness, z);
            normals.AddVector3(0.0, 1.0, 0.0);
            // The fan triangle names vertexCount before the increment, which is the index of the
            // top vertex just added.
            triangles.AddTriangle(topCentreIndex, topLastIndex, vertexCount);
            int topSegmentIndex = vertexCount++;

            // Side
            double sideX = topRadius * u;
            double sideZ = topRadius * v;

            vertices.AddVector3(sideX, MiniBaseSideHeight, sideZ);
            // Side normals are the slice's horizontal direction (sin, 0, cos), pointing outward
            // from the centre.
            normals.AddVector3(u, 0.0, v);
            vertices.AddVector3(sideX, 0.0, sideZ);
            normals.AddVector3(u, 0.0, v);
            // Indices are taken in the order the two side vertices were added: top first, then
            // bottom.
            int sideSegmentTopIndex = vertexCount++;
            int sideSegmentBottomIndex = vertexCount++;

            // Two triangles make the side quad between the previous and current slice.
            triangles.AddTriangle(sideLastTopIndex, sideLastBottomIndex, sideSegmentBottomIndex);
            triangles.AddTriangle(sideSegmentTopIndex, sideLastTopIndex, sideSegmentBottomIndex);

            // Top round
            int[] currentTopIndices = new int[MiniBaseRoundSegments];
            currentTopIndices[0] = topSegmentIndex;
            for (int i = 1; i < MiniBaseRoundSegments; i++)
            {
                double roundTheta = (Math.PI / 2) * i / MiniBaseRoundSegments;
                // Same arc formula as for slice 0, now swept around this slice's direction.
                double roundRadius = edgeRadius + (MiniBaseRoundRadius * Math.Sin(roundTheta));
                double roundY = MiniBaseSideHeight + (MiniBaseRoundRadius * Math.Cos(roundTheta));
                vertices.AddVector3(u * roundRadius, roundY, v * roundRadius);

                double roundUnitY = Math.Cos(roundTheta);
                double roundUnitXZ = Math.Sin(roundTheta);
                // Arc normals tilt from straight up at 0 degrees toward horizontal near 90,
                // matching each point's place on the quarter-circle.
                normals.AddVector3(roundUnitXZ * u, roundUnitY, roundUnitXZ * v);

                currentTopIndices[i] = vertexCount++;
                // Each arc step adds a quad between the previous slice's arc points i − 1 and i
                // and this slice's points i − 1 and i.
                triangles.AddTriangle(previousTopIndices[i - 1], previousTopIndices[i], currentTopIndices[i]);
                triangles.AddTriangle(currentTopIndices[i - 1], previousTopIndices[i - 1], currentTopIndices[i]);
            }

            // The last arc point (72 degrees) is joined down to the side-top vertices of both
            // slices, completing the 90-degree edge.
            triangles.AddTriangle(previousTopIndices[MiniBaseRoundSegments - 1], sideLastTopIndex, sideSegmentTopIndex);
            triangles.AddTriangle(currentTopIndices[MiniBaseRoundSegments - 1], previousTopIndices[MiniBaseRoundSegments - 1], sideSegmentTopIndex);

            // Bottom
            vertices.AddVector3(topRadius * u, 0.0, topRadius * v);
            normals.AddVector3(0.0, -1.0, 0.0);
            int bottomSegmentIndex = vertexCount++;
            // The bottom fan lists the new vertex before the previous one, the opposite order to
            // the top fan, so the underside faces the other way.
            triangles.AddTriangle(bottomCentreIndex, bottomSegmentIndex, bottomLastIndex);

            // Rolls the current slice into the previous-slice trackers. Arc indices are copied
            // element by element because currentTopIndices is a fresh array each pass.
            topLastIndex = topSegmentIndex;
            sideLastTopIndex = sideSegmentTopIndex;
            sideLastBottomIndex = sideSegmentBottomIndex;
            for (int i = 0; i < MiniBaseRoundSegments; i++)
            {
                previousTopIndices[i] = currentTopIndices[i];
            }
            bottomLastIndex = bottomSegmentIndex;
        }

        // Join up ends
        triangles.AddTriangle(topCentreIndex, topLastIndex, topFirstIndex);
        // Closing seam: the same side, arc and bottom triangles as in the loop, pairing slice 47
        // (held in the trackers) with slice 0 (the first-created vertices and
        // roundCornerTopIndices).
        triangles.AddTriangle(sideLastTopIndex, sideLastBottomIndex, sideFirstBottomIndex);
        triangles.AddTriangle(sideFirstTopIndex, sideLastTopIndex, sideFirstBottomIndex);
        for (int i = 1; i < MiniBaseRoundSegments; i++)
        {
            triangles.AddTriangle(previousTopIndices[i - 1], previousTopIndices[i], roundCornerTopIndices[i]);
            triangles.AddTriangle(roundCornerTopIndices[i - 1], previousTopIndices[i - 1], roundCornerTopIndices[i]);
        }
        triangles.AddTriangle(previousTopIndices[MiniBaseRoundSegments - 1], sideLastTopIndex, sideFirstTopIndex);
        triangles.AddTriangle(roundCornerTopIndices[MiniBaseRoundSegments - 1], previousTopIndices[MiniBaseRoundSegments - 1], sideFirstTopIndex);
        // Closes the bottom fan between slice 47 and slice 0.
        triangles.AddTriangle(bottomCentreIndex, bottomFirstIndex, bottomLastIndex);

        // No uv array is set here, and CalculateMeshTangents is not called for this mesh.
        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.triangles = triangles.ToArray();
        result.RecalculateBounds();

        // Stored under the category key; MiniatureBase reads it back as soon as this returns.
        miniatureBases.Add(sizeCategory, result);
    }

    /// <summary>
    /// Builds a standing card, centred in x and z and rising from y = 0, whose top corners are
    /// rounded with radius 0.2 × size. Here left is +X and right is −X. The front (z = +0.02), the
    /// back (z = −0.02) and the outer edges use separate vertices; front and edges go to submesh 0,
    /// the back to submesh 1. Front and back share the same UVs, so the back's texture appears
    /// mirrored when viewed from behind.
    /// </summary>
    private void CreateMiniatureCard(int sizeCategory)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> trianglesFront = new List<int>();
        List<int> trianglesBack = new List<int>();
        Mesh result = new Mesh();
        // Two submeshes must be declared before SetTriangles can target index 1.
        result.subMeshCount = 2;

        double baseRadius = MiniBaseRadius * groundImpactOfSize;
        double miniBaseTopRadius = baseRadius - MiniBaseRoundRadius;
        double checkAngle = Math.Asin(MiniCardHalfThickness / miniBaseTopRadius);
        // Width and height follow MiniatureCardHeightForSizeCategory. At category 1 the half-width
        // is about 0.43154 and the height about 1.1508, so the card is exactly 0.75 times as wide
        // as it is tall.
        double cardHalfWidth = Math.Cos(checkAngle) * miniBaseTopRadius;
        double cardHeight = cardHalfWidth * 2d / MiniTallAspectRatio;
        double cardRadius = MiniCardRadius * groundImpactOfSize;
        // At category 1 the centre pane's half-width is about 0.23154 and its top about 0.95077,
        // leaving 0.2-wide strips for the sides and corners.
        double cardInnerHalfWidth = cardHalfWidth - cardRadius;
        double cardInnerTop = cardHeight - cardRadius;
        // U runs from 0.125 at +X to 0.875 at −X. That 0.75 span across the width, against V's 0
        // to 1 up the height, gives the same scale both ways because the card's width is 0.75 of
        // its height, so a square texture shows undistorted.
        double cardLeftU = MiniCardLeftU;
        double cardRightU = 1d - cardLeftU;
        // Converts the corner radius into U: the radius's share of the full width times the 0.75 U
        // span, which MiniTallAspectRatio also equals. At category 1: 0.125 + 0.2 / 0.86307 × 0.75
        // ≈ 0.2988.
        double cardCentrePaneLeftU = cardLeftU + cardRadius / (cardHalfWidth * 2d) * MiniTallAspectRatio;
        double cardCentrePaneRightU = 1d - cardCentrePaneLeftU;
        // V at the top of the centre pane, about 0.95077 / 1.1508 ≈ 0.8262 at category 1.
        double cardCentrePaneTopV = cardInnerTop / cardHeight;

        // Passes the computed full width to ZalraDor.SafeDebug.Log. Because the mesh is cached,
        // this runs once per size category.
        ZalraDor.SafeDebug.Log("Card width of size " + groundImpactOfSize + ": " + (cardHalfWidth * 2));

        // Each block below adds one position, normal and uv and takes the next index. The lists
        // must stay aligned because each triangle index refers to the same slot in all three
        // arrays.
        int vertexCount = 0;

        // Centre front
        vertices.AddVector3(cardInnerHalfWidth, cardInnerTop, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardCentrePaneLeftU, cardCentrePaneTopV);
        int innerTopLeftFrontIndex = vertexCount++;

        vertices.AddVector3(cardInnerHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardCentrePaneLeftU, 0.0);
        int innerBottomLeftFrontIndex = vertexCount++;

        vertices.AddVector3(-cardInnerHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardCentrePaneRightU, 0.0);
        int innerBottomRightFrontIndex = vertexCount++;

        // Front triangles list their vertices in the reverse order of the matching back triangles,
        // so the two faces point away from each other.
        trianglesFront.AddTriangle(innerTopLeftFrontIndex, innerBottomRightFrontIndex, innerBottomLeftFrontIndex);

        vertices.AddVector3(-cardInnerHalfWidth, cardInnerTop, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardCentrePaneRightU, cardCentrePaneTopV);
        int innerTopRightFrontIndex = vertexCount++;

        // Second triangle completing the centre pane quad on the front.
        trianglesFront.AddTriangle(innerTopRightFrontIndex, innerBottomRightFrontIndex, innerTopLeftFrontIndex);

        // Centre back
        vertices.AddVector3(cardInnerHalfWidth, cardInnerTop, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardCentrePaneLeftU, cardCentrePaneTopV);
        int innerTopLeftBackIndex = vertexCount++;

        vertices.AddVector3(cardInnerHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardCentrePaneLeftU, 0.0);
        int innerBottomLeftBackIndex = vertexCount++;

        vertices.AddVector3(-cardInnerHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardCentrePaneRightU, 0.0);
        int innerBottomRightBackIndex = vertexCount++;

        trianglesBack.AddTriangle(innerBottomLeftBackIndex, innerBottomRightBackIndex, innerTopLeftBackIndex);

        vertices.AddVector3(-cardInnerHalfWidth, cardInnerTop, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardCentrePaneRightU, cardCentrePaneTopV);
        int innerTopRightBackIndex = vertexCount++;

        trianglesBack.AddTriangle(innerTopLeftBackIndex, innerBottomRightBackIndex, innerTopRightBackIndex);

        // Left strip
        vertices.AddVector3(cardHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardLeftU, 0.0);
        int outerBottomLeftFrontIndex = vertexCount++;

        // The left strip fills +X between the pane's edge and the card's outer edge up to
        // innerTop; the right strip below mirrors it on −X.
        trianglesFront.AddTriangle(innerTopLeftFrontIndex, innerBottomLeftFrontIndex, outerBottomLeftFrontIndex);

        vertices.AddVector3(cardHalfWidth, cardInnerTop, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardLeftU, cardCentrePaneTopV);
        int outerTopLeftFrontIndex = vertexCount++;

        trianglesFront.AddTriangle(innerTopLeftFrontIndex, outerBottomLeftFrontIndex, outerTopLeftFrontIndex);

        vertices.AddVector3(cardHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardLeftU, 0.0);
        int outerBottomLeftBackIndex = vertexCount++;

        // Back-strip triangles use the reverse order of their front counterparts.
        trianglesBack.AddTriangle(outerBottomLeftBackIndex, innerBottomLeftBackIndex, innerTopLeftBackIndex);

        vertices.AddVector3(cardHalfWidth, cardInnerTop, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardLeftU, cardCentrePaneTopV);
        int outerTopLeftBackIndex = vertexCount++;

        trianglesBack.AddTriangle(outerTopLeftBackIndex, outerBottomLeftBackIndex, innerTopLeftBackIndex);

        // Right strip
        vertices.AddVector3(-cardHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardRightU, 0.0);
        int outerBottomRightFrontIndex = vertexCount++;

        trianglesFront.AddTriangle(outerBottomRightFrontIndex, innerBottomRightFrontIndex, innerTopRightFrontIndex);

        vertices.AddVector3(-cardHalfWidth, cardInnerTop, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardRightU, cardCentrePaneTopV);
        int outerTopRightFrontIndex = vertexCount++;

        trianglesFront.AddTriangle(outerTopRightFrontIndex, outerBottomRightFrontIndex, innerTopRightFrontIndex);

        vertices.AddVector3(-cardHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardRightU, 0.0);
        int outerBottomRightBackIndex = vertexCount++;

        trianglesBack.AddTriangle(innerTopRightBackIndex, innerBottomRightBackIndex, outerBottomRightBackIndex);

        vertices.AddVector3(-cardHalfWidth, cardInnerTop, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardRightU, cardCentrePaneTopV);
        int outerTopRightBackIndex = vertexCount++;

        trianglesBack.AddTriangle(innerTopRightBackIndex, outerBottomRightBackIndex, outerTopRightBackIndex);

        // Top strip
        vertices.AddVector3(cardInnerHalfWidth, cardHeight, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardCentrePaneLeftU, 1.0);
        int topLeftFrontIndex = vertexCount++;

        // The top strip spans only the pane's width, from innerTop to the full height. The corner
        // fans fill the squares on either side.
        trianglesFront.AddTriangle(innerTopRightFrontIndex, innerTopLeftFrontIndex, topLeftFrontIndex);

        vertices.AddVector3(-cardInnerHalfWidth, cardHeight, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        uv.AddVector2(cardCentrePaneRightU, 1.0);
        int topRightFrontIndex = vertexCount++;

        trianglesFront.AddTriangle(topRightFrontIndex, innerTopRightFrontIndex, topLeftFrontIndex);

        vertices.AddVector3(cardInnerHalfWidth, cardHeight, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardCentrePaneLeftU, 1.0);
        int topLeftBackIndex = vertexCount++;

        trianglesBack.AddTriangle(topLeftBackIndex, innerTopLeftBackIndex, innerTopRightBackIndex);

        vertices.AddVector3(-cardInnerHalfWidth, cardHeight, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(cardCentrePaneRightU, 1.0);
        int topRightBackIndex = vertexCount++;

        trianglesBack.AddTriangle(topLeftBackIndex, innerTopRightBackIndex, topRightBackIndex);

        // Left edge
        vertices.AddVector3(cardHalfWidth, cardInnerTop, MiniCardHalfThickness);
        normals.AddVector3(1.0, 0.0, 0.0);
        uv.AddVector2(cardLeftU, cardCentrePaneTopV);
        int leftEdgeTopFrontIndex = vertexCount++;

        vertices.AddVector3(cardHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(1.0, 0.0, 0.0);
        uv.AddVector2(cardLeftU, 0.0);
        int leftEdgeBottomFrontIndex = vertexCount++;

        vertices.AddVector3(cardHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(1.0, 0.0, 0.0);
        uv.AddVector2(cardLeftU, 0.0);
        int leftEdgeBottomBackIndex = vertexCount++;

        // The four outer edges are separate quads 0.04 deep, with normals along ±X or ±Y, and all
        // of them go into the front submesh. Their UVs copy the nearest face UVs, so each edge
        // stretches a single row or column of the texture across its depth.
        trianglesFront.AddTriangle(leftEdgeTopFrontIndex, leftEdgeBottomFrontIndex, leftEdgeBottomBackIndex);

        vertices.AddVector3(cardHalfWidth, cardInnerTop, -MiniCardHalfThickness);
        normals.AddVector3(1.0, 0.0, 0.0);
        uv.AddVector2(cardLeftU, cardCentrePaneTopV);
        int leftEdgeTopBackIndex = vertexCount++;

        trianglesFront.AddTriangle(leftEdgeTopFrontIndex, leftEdgeBottomBackIndex, leftEdgeTopBackIndex);

        // Right edge
        vertices.AddVector3(-cardHalfWidth, cardInnerTop, MiniCardHalfThickness);
        normals.AddVector3(-1.0, 0.0, 0.0);
        uv.AddVector2(cardRightU, cardCentrePaneTopV);
        int rightEdgeTopFrontIndex = vertexCount++;

        vertices.AddVector3(-cardHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(-1.0, 0.0, 0.0);
        uv.AddVector2(cardRightU, 0.0);
        int rightEdgeBottomFrontIndex = vertexCount++;

        vertices.AddVector3(-cardHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(-1.0, 0.0, 0.0);
        uv.AddVector2(cardRightU, 0.0);
        int rightEdgeBottomBackIndex = vertexCount++;

        // Right-edge triangles are ordered opposite to the left edge's, since the two walls face
        // opposite ways.
        trianglesFront.AddTriangle(rightEdgeBottomBackIndex, rightEdgeBottomFrontIndex, rightEdgeTopFrontIndex);

        vertices.AddVector3(-cardHalfWidth, cardInnerTop, -MiniCardHalfThickness);
        normals.AddVector3(-1.0, 0.0, 0.0);
        uv.AddVector2(cardRightU, cardCentrePaneTopV);
        int rightEdgeTopBackIndex = vertexCount++;

        trianglesFront.AddTriangle(rightEdgeTopBackIndex, rightEdgeBottomBackIndex, rightEdgeTopFrontIndex);

        // Top edge
        vertices.AddVector3(cardInnerHalfWidth, cardHeight, MiniCardHalfThickness);
        // The top edge covers only |x| ≤ innerHalfWidth; the corner rims continue it around the
        // curves.
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(cardCentrePaneLeftU, 1.0);
        int topEdgeLeftFrontIndex = vertexCount++;

        vertices.AddVector3(-cardInnerHalfWidth, cardHeight, MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(cardCentrePaneRightU, 1.0);
        int topEdgeRightFrontIndex = vertexCount++;

        vertices.AddVector3(cardInnerHalfWidth, cardHeight, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(cardCentrePaneLeftU, 1.0);
        int topEdgeLeftBackIndex = vertexCount++;

        trianglesFront.AddTriangle(topEdgeRightFrontIndex, topEdgeLeftFrontIndex, topEdgeLeftBackIndex);

        vertices.AddVector3(-cardInnerHalfWidth, cardHeight, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(cardCentrePaneRightU, 1.0);
        int topEdgeRightBackIndex = vertexCount++;

        trianglesFront.AddTriangle(topEdgeRightBackIndex, topEdgeRightFrontIndex, topEdgeLeftBackIndex);

        // Bottom edge
        vertices.AddVector3(cardHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, -1.0, 0.0);
        uv.AddVector2(cardLeftU, 0.0);
        int bottomEdgeLeftFrontIndex = vertexCount++;

        vertices.AddVector3(-cardHalfWidth, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, -1.0, 0.0);
        uv.AddVector2(cardRightU, 0.0);
        int bottomEdgeRightFrontIndex = vertexCount++;

        vertices.AddVector3(cardHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, -1.0, 0.0);
        uv.AddVector2(cardLeftU, 0.0);
        int bottomEdgeLeftBackIndex = vertexCount++;

        vertices.AddVector3(-cardHalfWidth, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, -1.0, 0.0);
        uv.AddVector2(cardRightU, 0.0);
        int bottomEdgeRightBackIndex = vertexCount++;

        // Bottom edge: two triangles across the full width with a downward normal.
        trianglesFront.AddTriangle(bottomEdgeLeftFrontIndex, bottomEdgeRightFrontIndex, bottomEdgeLeftBackIndex);
        trianglesFront.AddTriangle(bottomEdgeLeftBackIndex, bottomEdgeRightFrontIndex, bottomEdgeRightBackIndex);

        // Starting points for the corner sweeps. The left corner begins at angle 0 on the left
        // strip's outer top vertex. The right sweep runs from 90 to 180 degrees, so it begins at
        // the top strip's right vertex. The rims start likewise from the left edge and the top
        // edge.
        int previousLeftCornerFrontIndex = outerTopLeftFrontIndex;
        int previousRightCornerFrontIndex = topRightFrontIndex;
        int previousLeftRimFrontIndex = leftEdgeTopFrontIndex;
        int previousLeftRimBackIndex = leftEdgeTopBackIndex;
        int previousRightRimFrontIndex = topEdgeRightFrontIndex;
        int previousRightRimBackIndex = topEdgeRightBackIndex;
        int previousLeftCornerBackIndex = outerTopLeftBackIndex;
        int previousRightCornerBackIndex = topRightBackIndex;

        // Rounded top corners
        for (int i = 1; i < MiniCardSegments; i++)
        {
            // Interior angles only: 15 to 75 degrees for the left corner and 105 to 165 for the
            // right. The end points at 0, 90 and 180 degrees already exist and are joined after
            // the loop.
            double cardAngle1 = (Math.PI / 2) * i / MiniCardSegments;
            double cardAngle2 = (Math.PI / 2) + cardAngle1;
            double cardAngleSin1 = Math.Sin(cardAngle1);
            double cardAngleCos1 = Math.Cos(cardAngle1);
            double cardAngleSin2 = Math.Sin(cardAngle2);
            double cardAngleCos2 = Math.Cos(cardAngle2);
            double cardX1 = cardRadius * cardAngleCos1;
            double cardY1 = cardRadius * cardAngleSin1;
            double cardX2 = cardRadius * cardAngleCos2;
            double cardY2 = cardRadius * cardAngleSin2;
            // Corner UVs sweep around the pane's top corner in UV space. At angle 0 the left point
            // is (leftU, paneTopV), and at 90 it would be (paneLeftU, 1), matching the strips it
            // joins. The right corner mirrors this, with a negative cosine pushing U toward
            // rightU.
            double cardU1 = cardCentrePaneLeftU - (cardCentrePaneLeftU - cardLeftU) * cardAngleCos1;
            double cardV1 = cardCentrePaneTopV + (1d - cardCentrePaneTopV) * cardAngleSin1;
            double cardU2 = cardCentrePaneRightU - (cardRightU - cardCentrePaneRightU) * cardAngleCos2;
            double cardV2 = cardCentrePaneTopV + (1d - cardCentrePaneTopV) * cardAngleSin2;

            vertices.AddVector3(cardInnerHalfWidth + cardX1, cardInnerTop + cardY1, MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, 1.0);
            uv.AddVector2(cardU1, cardV1);
            int leftCornerFrontIndex = vertexCount++;

            // Fan triangle from the pane's inner top corner to two consecutive arc points.
            trianglesFront.AddTriangle(leftCornerFrontIndex, innerTopLeftFrontIndex, previousLeftCornerFrontIndex);

            vertices.AddVector3(-cardInnerHalfWidth + cardX2, cardInnerTop + cardY2, MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, 1.0);
            uv.AddVector2(cardU2, cardV2);
            int rightCornerFrontIndex = vertexCount++;

            trianglesFront.AddTriangle(rightCornerFrontIndex, innerTopRightFrontIndex, previousRightCornerFrontIndex);

            vertices.AddVector3(cardInnerHalfWidth + cardX1, cardInnerTop + cardY1, -MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, -1.0);
            uv.AddVector2(cardU1, cardV1);
            int leftCornerBackIndex = vertexCount++;

            trianglesBack.AddTriangle(previousLeftCornerBackIndex, innerTopLeftBackIndex, leftCornerBackIndex);

            vertices.AddVector3(-cardInnerHalfWidth + cardX2, cardInnerTop + cardY2, -MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, -1.0);
            uv.AddVector2(cardU2, cardV2);
            int rightCornerBackIndex = vertexCount++;

            trianglesBack.AddTriangle(previousRightCornerBackIndex, innerTopRightBackIndex, rightCornerBackIndex);

            // Left corner rim
            vertices.AddVector3(cardInnerHalfWidth + cardX1, cardInnerTop + cardY1, MiniCardHalfThickness);
            // Rim vertices sit at the same positions as the corner face vertices but carry outward
            // normals (cos, sin, 0). The curved edge therefore shades smoothly while the faces
            // stay flat.
            normals.AddVector3(cardAngleCos1, cardAngleSin1, 0.0);
            uv.AddVector2(cardU1, cardV1);
            int leftRimFrontIndex = vertexCount++;

            vertices.AddVector3(cardInnerHalfWidth + cardX1, cardInnerTop + cardY1, -MiniCardHalfThickness);
            normals.AddVector3(cardAngleCos1, cardAngleSin1, 0.0);
            uv.AddVector2(cardU1, cardV1);
            int leftRimBackIndex = vertexCount++;

            trianglesFront.AddTriangle(previousLeftRimFrontIndex, previousLeftRimBackIndex, leftRimBackIndex);
            // Two triangles join the previous and current rim points across the card's thickness.
            trianglesFront.AddTriangle(leftRimFrontIndex, previousLeftRimFrontIndex, leftRimBackIndex);

            // Right corner rim
            vertices.AddVector3(-cardInnerHalfWidth + cardX2, cardInnerTop + cardY2, MiniCardHalfThickness);
            normals.AddVector3(cardAngleCos2, cardAngleSin2, 0.0);
            uv.AddVector2(cardU2, cardV2);
            int rightRimFrontIndex = vertexCount++;

            vertices.AddVector3(-cardInnerHalfWidth + cardX2, cardInnerTop + cardY2, -MiniCardHalfThickness);
            normals.AddVector3(cardAngleCos2, cardAngleSin2, 0.0);
            uv.AddVector2(cardU2, cardV2);
            int rightRimBackIndex = vertexCount++;

            trianglesFront.AddTriangle(previousRightRimBackIndex, rightRimBackIndex, previousRightRimFrontIndex);
            trianglesFront.AddTriangle(rightRimBackIndex, rightRimFrontIndex, previousRightRimFrontIndex);

            previousLeftCornerFrontIndex = leftCornerFrontIndex;
            previousRightCornerFrontIndex = rightCornerFrontIndex;
            previousLeftRimFrontIndex = leftRimFrontIndex;
            previousLeftRimBackIndex = leftRimBackIndex;
            previousRightRimFrontIndex = rightRimFrontIndex;
            previousRightRimBackIndex = rightRimBackIndex;
            previousLeftCornerBackIndex = leftCornerBackIndex;
            previousRightCornerBackIndex = rightCornerBackIndex;
        }

        // Join the ends up
        trianglesFront.AddTriangle(topLeftFrontIndex, innerTopLeftFrontIndex, previousLeftCornerFrontIndex);
        // After the loop the trackers hold the 75- and 165-degree points. These triangles connect
        // them to the top strip on the left and to the right strip's outer top on the right, and
        // join the rims to the top edge and the right edge.
        trianglesFront.AddTriangle(previousRightCornerFrontIndex, outerTopRightFrontIndex, innerTopRightFrontIndex);
        trianglesBack.AddTriangle(previousLeftCornerBackIndex, innerTopLeftBackIndex, topLeftBackIndex);
        trianglesBack.AddTriangle(innerTopRightBackIndex, outerTopRightBackIndex, previousRightCornerBackIndex);
        trianglesFront.AddTriangle(previousLeftRimFrontIndex, previousLeftRimBackIndex, topEdgeLeftBackIndex);
        trianglesFront.AddTriangle(topEdgeLeftFrontIndex, previousLeftRimFrontIndex, topEdgeLeftBackIndex);
        trianglesFront.AddTriangle(previousRightRimBackIndex, rightEdgeTopBackIndex, previousRightRimFrontIndex);
        trianglesFront.AddTriangle(rightEdgeTopBackIndex, rightEdgeTopFrontIndex, previousRightRimFrontIndex);

        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.uv = uv.ToArray();
        // Front-face and edge triangles go to CardFrontIndex, back-face triangles to
        // CardBackIndex.
        result.SetTriangles(trianglesFront.ToArray(), CardFrontIndex);
        result.SetTriangles(trianglesBack.ToArray(), CardBackIndex);
        // Bounds are recalculated once every vertex is assigned.
        result.RecalculateBounds();

        miniatureCards.Add(sizeCategory, result);
    }

    /// <summary>
    /// Builds a new, uncached standee mesh whose outline follows the coloured pixels of portrait,
    /// as thick as a card, over a square as wide as the card is tall. The portrait is read at its
    /// largest mip no wider than 64. Each row's first and last non-background pixels give the
    /// outline, which is padded, widened near the bottom to stand on the base, and smoothed. One
    /// band is then built per pixel row up to just past the last row with colour, with front, back,
    /// side walls and a top cap.
    /// </summary>
    public Mesh CreateMiniatureSilhouette(int sizeCategory, Texture2D portrait)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> trianglesFront = new List<int>();
        List<int> trianglesBack = new List<int>();
        Mesh result = new Mesh();
        result.subMeshCount = 2;

        double baseRadius = MiniBaseRadius * groundImpactOfSize;
        double miniBaseTopRadius = baseRadius - MiniBaseRoundRadius;
        double checkAngle = Math.Asin(MiniCardHalfThickness / miniBaseTopRadius);
        double cardHalfWidth = Math.Cos(checkAngle) * miniBaseTopRadius;
        double cardHeight = cardHalfWidth * 2d / MiniTallAspectRatio;
        // The footprint is square: the full portrait width maps onto cardHeight, so at category 1
        // it spans about 1.1508 by 1.1508, wider than the card's 0.86307.
        double cardWidth = cardHeight;
        // Same value as the card's full width; its ratio to cardWidth is 0.75.
        double cardBaseWidth = Math.Cos(checkAngle) * miniBaseTopRadius * 2d;

        // Halves the width until it is 64 or less: 256 gives 64, 100 gives 50, and 48 stays 48.
        // xyStep is one pixel in UV, 1/64 for a 64-wide mip.
        int largestDimension = MipWidthNotAbove(portrait.width, 64);
        float xyStep = 1f / largestDimension;

        float colourThreshold = 0.97843134f;
        // Whole number of rows in the bottom tenth: 6 for 64, 4 for 48. It is passed to
        // AdjustColumnsNearTheBottomToProvideBase as the last row that method examines.
        int backgroundClearThreshold = (int)(largestDimension * 0.1f);

        // Columns cut from each side so the bottom matches the card width: ceil((1 − 0.75) × 0.5 ×
        // 64) = 8. At 64 pixels the base columns therefore run from 8 to 55.
        int columnToCutFromBottomToProvideBase = Mathf.CeilToInt((float)((1d - cardBaseWidth / cardWidth) * 0.5 * largestDimension));
        int columnForMinimumMiddleBorderOnBase = columnToCutFromBottomToProvideBase;
        int columnForMaximumMiddleBorderOnBase = largestDimension - 1 - columnToCutFromBottomToProvideBase;

        int mipLevel = 0;
        // Finds the mip level whose width equals largestDimension by repeating MipWidthNotAbove's
        // shifts, so 256 gives level 2. The texture must be readable and must have that mip level
        // when it is above 0.
        while (portrait.width >> mipLevel != largestDimension)
        {
            mipLevel++;
        }
        // The most common colour of the full-resolution texture is treated as background, along
        // with any fully transparent pixel.
        Color32 backgroundColour = BackgroundColour(portrait);

        // Pixel arrays start at the bottom-left and run row by row, so row 0 is the bottom of the
        // portrait. Indexing as row × size + column assumes the mip is square.
        Color[] pixels = portrait.GetPixels(mipLevel);
        Color32[] pixels32 = portrait.GetPixels32(mipLevel);

        //rows from here upwards hold no colour, so the card can stop there
        int maxBottomRow = largestDimension;
        // Scans down from the top row while rows are empty, leaving maxBottomRow at the lowest row
        // of that empty run. If rows 50 to 63 are empty and row 49 is not, it ends at 50; if no
        // row is empty it stays 64. Row 0 is never tested.
        for (int row = largestDimension - 1; row > 0; row--)
        {
            // A non-negative result means the row has at least one coloured pixel.
            int colouredColumn = FirstColouredColumnFromPixelsLeft(pixels32, row, largestDimension, backgroundColour);
            if (colouredColumn >= 0)
            {
                break;
            }
            maxBottomRow = row;
        }

        // Per-row outline: columns holds each row's leftmost coloured pixel and rightColumns its
        // rightmost.
        int[] columns = new int[largestDimension];
        int[] rightColumns = new int[largestDimension];
        for (int row = 0; row < largestDimension; row++)
        {
            int leftColumn = FirstColouredColumnFromPixelsLeft(pixels32, row, largestDimension, backgroundColour);
            if (leftColumn >= 0)
            {
                columns[row] = leftColumn;
            }
            else
            {
                // An empty row gets a left edge at the far right, and the matching right edge
                // below at the far left. This inverted span is what the padding step then pulls
                // toward the neighbouring rows.
                columns[row] = largestDimension - 1;
            }

            int rightColumn = FirstColouredColumnFromPixelsRight(pixels32, row, largestDimension, backgroundColour);
            if (rightColumn >= 0)
            {
                rightColumns[row] = rightColumn;
            }
            else
            {
                // Empty rows get a right edge of 0.
                rightColumns[row] = 0;
            }
        }

        // Padding widens every row by a pixel on each side, then lets each row reach to within one
        // pixel of its neighbours' outline, closing single-row gaps and steep steps.
        AdjustLeftColumnsForPadding(ref columns, largestDimension);
        AdjustRightColumnsForPadding(ref rightColumns, largestDimension);

        // One extra row past the first empty one, capped at the mip height: 50 becomes 51, and 64
        // stays 64.
        maxBottomRow = Math.Min(maxBottomRow + 1, largestDimension);

        // Widens the lowest rows to the widest point among rows 0 to backgroundClearThreshold.
        // When that point lies outside the card-width columns (8 and 55 at 64 pixels), rows are
        // widened only to those columns.
        AdjustColumnsNearTheBottomToProvideBase(ref columns, ref rightColumns, largestDimension, backgroundClearThreshold, pixels, colourThreshold, columnForMinimumMiddleBorderOnBase, columnForMaximumMiddleBorderOnBase);

        //smooth out runs of rows with the same column, so the outline doesn't look stepped
        float[] columnLeftInterpolations = new float[largestDimension];
        float[] columnRightInterpolations = new float[largestDimension];

        // For each row, R counts this row plus the equal values above it, and L this row plus
        // those below. Two flags record whether the first different value beyond each end lies
        // further out. The four cases below turn that into a blended edge position in U.
        for (int row = 0; row < largestDimension; row++)
        {
            int numberOfColumnsOfSameHeightToTheLeft = 0;
            int numberOfColumnsOfSameHeightToTheRight = 0;
            bool pathToTheRightIsUninterupted = true;
            bool pathToTheLeftIsUninterupted = true;
            bool reachedElementWithDifferentHeight = false;
            int originalColumnHeight = columns[row];
            int neighbour = row;
            // Walks upward until a row with a different left column or the array end. The upward
            // path counts as interrupted when that next value is smaller, meaning the outline
            // steps outward.
            while (!reachedElementWithDifferentHeight)
            {
                neighbour++;
                if (neighbour < largestDimension)
                {
                    int neighbourHeight = columns[neighbour];
                    if (neighbourHeight != originalColumnHeight)
                    {
                        numberOfColumnsOfSameHeightToTheRight = neighbour - row;
                        reachedElementWithDifferentHeight = true;
                        if (neighbourHeight < originalColumnHeight)
                        {
                            pathToTheRightIsUninterupted = false;
                        }
                    }
                }
                else
                {
                    reachedElementWithDifferentHeight = true;
                    numberOfColumnsOfSameHeightToTheRight = neighbour - row;
                }
            }
            reachedElementWithDifferentHeight = false;
            neighbour = row;
            // Same walk downward, giving L and whether the value below steps outward.
            while (!reachedElementWithDifferentHeight)
            {
                neighbour--;
                if (neighbour >= 0)
                {
                    int neighbourHeight = columns[neighbour];
                    if (neighbourHeight != originalColumnHeight)
                    {
                        numberOfColumnsOfSameHeightToTheLeft = row - neighbour;
                        reachedElementWithDifferentHeight = true;
                        if (neighbourHeight < originalColumnHeight)
                        {
                            pathToTheLeftIsUninterupted = false;
                        }
                    }
                }
                else
                {
                    reachedElementWithDifferentHeight = true;
                    numberOfColumnsOfSameHeightToTheLeft = row - neighbour;
                }
            }

            // Neither neighbour steps outward, as on a bulge or a run reaching the array end, so
            // the column is kept as is.
            if (pathToTheRightIsUninterupted)
            {
                if (pathToTheLeftIsUninterupted)
                {
                    columnLeftInterpolations[row] = columns[row] * xyStep;
                }
                else
                {
                    // Only the lower neighbour steps outward, so the run ramps from it. For rows 4
                    // at 10, 5 to 7 at 14 and 8 at 16 (in pixels), rows 5, 6 and 7 get 14 − 4×2/3
                    // ≈ 11.33, 14 − 4×1/3 ≈ 12.67 and 14.
                    int numberOfColumnsRemaining = columns[row - numberOfColumnsOfSameHeightToTheLeft] - originalColumnHeight;
                    int totalWidth = numberOfColumnsOfSameHeightToTheLeft - 1 + 1 + (numberOfColumnsOfSameHeightToTheRight - 1);
                    int currentWidth = numberOfColumnsOfSameHeightToTheRight - 1;

                    columnLeftInterpolations[row] = (columns[row] + (float)(numberOfColumnsRemaining * currentWidth) / (float)totalWidth) * xyStep;
                }
            }
            else if (pathToTheLeftIsUninterupted)
            {
                // Only the upper neighbour steps outward, so the run ramps toward it. For rows 4
                // at 16, 5 to 7 at 14 and 8 at 10, rows 5, 6 and 7 get about 12.67, 11.33 and 10.
                int numberOfColumnsRemaining = columns[Mathf.Max(0, row + numberOfColumnsOfSameHeightToTheRight)] - originalColumnHeight;
                int totalWidth = numberOfColumnsOfSameHeightToTheLeft - 1 + 1 + (numberOfColumnsOfSameHeightToTheRight - 1);
                int currentWidth = numberOfColumnsOfSameHeightToTheLeft;

                columnLeftInterpolations[row] = (columns[row] + (float)(numberOfColumnsRemaining * currentWidth) / (float)totalWidth) * xyStep;
            }
            else if (numberOfColumnsOfSameHeightToTheRight == 1)
            {
                // Both neighbours step outward and this is the top row of its run, so it takes the
                // value of the row above.
                columnLeftInterpolations[row] = columns[row + 1] * xyStep;
            }
            else
            {
                // Both neighbours step outward and the run is longer. The bottom third ramps from
                // the lower neighbour, the top third toward the upper one, and the middle keeps
                // its value. For rows 9 at 12, 10 to 18 at 20 and 19 at 14, row 10 gets 12 + 8/3 ≈
                // 14.67 and row 11 about 17.33. Row 17 gets 20 − 6×2/3 = 16, and row 18, as the
                // top row, takes 14.
                int totalWidth = numberOfColumnsOfSameHeightToTheLeft - 1 + 1 + (numberOfColumnsOfSameHeightToTheRight - 1);
                int currentWidth = numberOfColumnsOfSameHeightToTheLeft;
                float currentWidthFraction = (float)currentWidth / (float)totalWidth;

                float widthFractionOuterLimit = 1f / 3f;
                float widthFractionInnerLimit = 1f / 3f * 2f;
                if (currentWidthFraction < widthFractionOuterLimit)
                {
                    int numberOfColumnsRemaining = columns[Mathf.Max(0, row - numberOfColumnsOfSameHeightToTheLeft)] - columns[row];
                    float averagedWidthFraction = currentWidthFraction * 3f;
                    columnLeftInterpolations[row] = (columns[Mathf.Max(0, row - numberOfColumnsOfSameHeightToTheLeft)] - averagedWidthFraction * numberOfColumnsRemaining) * xyStep;
                }
                else if (currentWidthFraction > widthFractionInnerLimit)
                {
                    int numberOfColumnsRemaining = columns[row + numberOfColumnsOfSameHeightToTheRight] - columns[row];
                    float averagedWidthFraction = (currentWidthFraction - widthFractionInnerLimit) * 3f;
                    columnLeftInterpolations[row] = (columns[row] + averagedWidthFraction * numberOfColumnsRemaining) * xyStep;
                }
                else
                {
                    columnLeftInterpolations[row] = columns[row] * xyStep;
                }
            }

            //the same for the right hand side, mirrored
            numberOfColumnsOfSameHeightToTheLeft = 0;
            numberOfColumnsOfSameHeightToTheRight = 0;
            pathToTheRightIsUninterupted = true;
            pathToTheLeftIsUninterupted = true;
            reachedElementWithDifferentHeight = false;
            originalColumnHeight = rightColumns[row];
            neighbour = row;
            while (!reachedElementWithDifferentHeight)
            {
                neighbour++;
                if (neighbour < largestDimension)
                {
                    int neighbourHeight = rightColumns[neighbour];
                    if (neighbourHeight != originalColumnHeight)
                    {
                        numberOfColumnsOfSameHeightToTheRight = neighbour - row;
                        reachedElementWithDifferentHeight = true;
                        // For the right edge larger columns lie further out, so the comparisons
                        // flip to greater-than while the ramp arithmetic stays the same.
                        if (neighbourHeight > originalColumnHeight)
                        {
                            pathToTheRightIsUninterupted = false;
                        }
                    }
                }
                else
                {
                    reachedElementWithDifferentHeight = true;
                    numberOfColumnsOfSameHeightToTheRight = neighbour - row;
                }
            }
            reachedElementWithDifferentHeight = false;
            neighbour = row;
            while (!reachedElementWithDifferentHeight)
            {
                neighbour--;
                if (neighbour >= 0)
                {
                    int neighbourHeight = rightColumns[neighbour];
                    if (neighbourHeight != originalColumnHeight)
                    {
                        numberOfColumnsOfSameHeightToTheLeft = row - neighbour;
                        reachedElementWithDifferentHeight = true;
                        if (neighbourHeight > originalColumnHeight)
                        {
                            pathToTheLeftIsUninterupted = false;
                        }
                    }
                }
                else
                {
                    reachedElementWithDifferentHeight = true;
                    numberOfColumnsOfSameHeightToTheLeft = row - neighbour;
                }
            }

            if (pathToTheRightIsUninterupted)
            {
                if (pathToTheLeftIsUninterupted)
                {
                    // Adding 1 places the right edge on the far side of its last coloured pixel. A
                    // row whose left and right columns are both 30 spans 30/64 to 31/64 in U.
                    columnRightInterpolations[row] = (rightColumns[row] + 1) * xyStep;
                }
                else
                {
                    int numberOfColumnsRemaining = rightColumns[row - numberOfColumnsOfSameHeightToTheLeft] - originalColumnHeight;
                    int totalWidth = numberOfColumnsOfSameHeightToTheLeft - 1 + 1 + (numberOfColumnsOfSameHeightToTheRight - 1);
                    int currentWidth = numberOfColumnsOfSameHeightToTheRight - 1;

                    // Same ramp as on the left side, plus one pixel for the right edge's far side.
                    columnRightInterpolations[row] = (rightColumns[row] + (float)(numberOfColumnsRemaining * currentWidth) / (float)totalWidth + 1f) * xyStep;
                }
            }
            else if (pathToTheLeftIsUninterupted)
            {
                int numberOfColumnsRemaining = rightColumns[Mathf.Max(0, row + numberOfColumnsOfSameHeightToTheRight)] - originalColumnHeight;
                int totalWidth = numberOfColumnsOfSameHeightToTheLeft - 1 + 1 + (numberOfColumnsOfSameHeightToTheRight - 1);
                int currentWidth = numberOfColumnsOfSameHeightToTheLeft;

                columnRightInterpolations[row] = (rightColumns[row] + (float)(numberOfColumnsRemaining * currentWidth) / (float)totalWidth + 1f) * xyStep;
            }
            else if (numberOfColumnsOfSameHeightToTheRight == 1)
            {
                // Takes the upper row's right edge, plus one pixel.
                columnRightInterpolations[row] = (rightColumns[row + 1] + 1) * xyStep;
            }
            else
            {
                int totalWidth = numberOfColumnsOfSameHeightToTheLeft - 1 + 1 + (numberOfColumnsOfSameHeightToTheRight - 1);
                int currentWidth = numberOfColumnsOfSameHeightToTheLeft;
                float currentWidthFraction = (float)currentWidth / (float)totalWidth;

                float widthFractionOuterLimit = 1f / 3f;
                float widthFractionInnerLimit = 1f / 3f * 2f;
                if (currentWidthFraction < widthFractionOuterLimit)
                {
                    int numberOfColumnsRemaining = rightColumns[Mathf.Max(0, row - numberOfColumnsOfSameHeightToTheLeft)] - rightColumns[row];
                    float averagedWidthFraction = currentWidthFraction * 3f;
                    columnRightInterpolations[row] = (rightColumns[Mathf.Max(0, row - numberOfColumnsOfSameHeightToTheLeft)] - averagedWidthFraction * numberOfColumnsRemaining + 1f) * xyStep;
                }
                else if (currentWidthFraction > widthFractionInnerLimit)
                {
                    int numberOfColumnsRemaining = rightColumns[row + numberOfColumnsOfSameHeightToTheRight] - rightColumns[row];
                    float averagedWidthFraction = (currentWidthFraction - widthFractionInnerLimit) * 3f;
                    columnRightInterpolations[row] = (rightColumns[row] + averagedWidthFraction * numberOfColumnsRemaining + 1f) * xyStep;
                }
                else
                {
                    columnRightInterpolations[row] = (rightColumns[row] + 1) * xyStep;
                }
            }
        }

        // The bottom edge at y = 0 uses row 0's padded, base-widened columns without smoothing;
        // each later vertex row uses the smoothed values.
        int vertexCount = 0;

        // Bottom row
        float bottomLeftU = columns[0] * xyStep;
        float bottomRightU = (rightColumns[0] + 1) * xyStep;
        // U maps to x as cardWidth × (0.5 − U), so U = 0 lands at +cardWidth/2 and U = 1 at
        // −cardWidth/2, the same orientation as the card. With 64 pixels at category 1, column 8
        // gives 1.1508 × 0.375 ≈ 0.4315, the card's half-width.
        float leftX = (float)(cardWidth * 0.5 - cardWidth * bottomLeftU);
        float rightX = (float)(cardWidth * 0.5 - cardWidth * bottomRightU);

        vertices.AddVector3(leftX, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        // The bottom vertices' UVs sit at V = 0 with the unsmoothed bottom U values.
        Vector2 previousLeftUV = new Vector2(bottomLeftU, 0f);
        uv.AddVector2(previousLeftUV.x, previousLeftUV.y);
        int previousLeftFrontIndex = vertexCount++;

        vertices.AddVector3(rightX, 0.0, MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, 1.0);
        Vector2 previousRightUV = new Vector2(bottomRightU, 0f);
        uv.AddVector2(previousRightUV.x, previousRightUV.y);
        int previousRightFrontIndex = vertexCount++;

        vertices.AddVector3(leftX, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(previousLeftUV.x, previousLeftUV.y);
        int previousLeftBackIndex = vertexCount++;

        vertices.AddVector3(rightX, 0.0, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 0.0, -1.0);
        uv.AddVector2(previousRightUV.x, previousRightUV.y);
        int previousRightBackIndex = vertexCount++;

        float previousLeftX = leftX;
        float previousRightX = rightX;
        float previousY = 0f;

        // One band per pixel row. Row r's outline sits at the top of that row, y = (r + 1) ×
        // cardHeight / largestDimension, and is joined to the previous row's vertices.
        for (int row = 0; row < maxBottomRow; row++)
        {
            float leftU = columnLeftInterpolations[row];
            leftX = (float)(cardWidth * 0.5 - cardWidth * leftU);
            float rightU = columnRightInterpolations[row];
            rightX = (float)(cardWidth * 0.5 - cardWidth * rightU);
            // V at the top of this pixel row: row 0 gives 1/64 for a 64-wide mip.
            float rowV = (row + 1) * xyStep;
            float rowY = (float)(cardHeight * rowV);

            // Face
            vertices.AddVector3(leftX, rowY, MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, 1.0);
            Vector2 leftUV = new Vector2(leftU, rowV);
            uv.AddVector2(leftUV.x, leftUV.y);
            int leftFrontIndex = vertexCount++;

            vertices.AddVector3(rightX, rowY, MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, 1.0);
            Vector2 rightUV = new Vector2(rightU, rowV);
            uv.AddVector2(rightUV.x, rightUV.y);
            int rightFrontIndex = vertexCount++;

            // Front and back quads use opposite vertex order so they face away from each other;
            // the back reuses the front's UVs.
            trianglesFront.AddTriangle(leftFrontIndex, previousRightFrontIndex, previousLeftFrontIndex);
            trianglesFront.AddTriangle(rightFrontIndex, previousRightFrontIndex, leftFrontIndex);

            vertices.AddVector3(leftX, rowY, -MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, -1.0);
            uv.AddVector2(leftUV.x, leftUV.y);
            int leftBackIndex = vertexCount++;

            vertices.AddVector3(rightX, rowY, -MiniCardHalfThickness);
            normals.AddVector3(0.0, 0.0, -1.0);
            uv.AddVector2(rightU, rowV);
            int rightBackIndex = vertexCount++;

            trianglesBack.AddTriangle(previousLeftBackIndex, previousRightBackIndex, leftBackIndex);
            trianglesBack.AddTriangle(leftBackIndex, previousRightBackIndex, rightBackIndex);

            // Left side
            float sideDeltaX = leftX - previousLeftX;
            float rowHeight = (float)(cardHeight / largestDimension);
            // Side-wall normal perpendicular to the segment from the previous row to this one:
            // (rowHeight, −dx), normalised. A vertical left edge gives (1, 0), pointing out along
            // +X. An edge moving outward as it rises tilts the normal downward.
            Vector2 leftSideNormal = new Vector2(rowHeight, -sideDeltaX);
            leftSideNormal.Normalize();

            // Each wall quad gets its own four vertices, so every segment keeps its flat normal
            // instead of averaging with its neighbours.
            vertices.AddVector3(previousLeftX, previousY, -MiniCardHalfThickness);
            normals.AddVector3(leftSideNormal.x, leftSideNormal.y, 0.0);
            uv.AddVector2(previousLeftUV.x, previousLeftUV.y);
            int leftSidePreviousBackIndex = vertexCount++;

            vertices.AddVector3(previousLeftX, previousY, MiniCardHalfThickness);
            normals.AddVector3(leftSideNormal.x, leftSideNormal.y, 0.0);
            uv.AddVector2(previousLeftUV.x, previousLeftUV.y);
            int leftSidePreviousFrontIndex = vertexCount++;

            vertices.AddVector3(leftX, rowY, -MiniCardHalfThickness);
            normals.AddVector3(leftSideNormal.x, leftSideNormal.y, 0.0);
            uv.AddVector2(leftUV.x, leftUV.y);
            int leftSideBackIndex = vertexCount++;

            trianglesFront.AddTriangle(leftSideBackIndex, leftSidePreviousFrontIndex, leftSidePreviousBackIndex);

            vertices.AddVector3(leftX, rowY, MiniCardHalfThickness);
            normals.AddVector3(leftSideNormal.x, leftSideNormal.y, 0.0);
            uv.AddVector2(leftUV.x, leftUV.y);
            int leftSideFrontIndex = vertexCount++;

            trianglesFront.AddTriangle(leftSideBackIndex, leftSideFrontIndex, leftSidePreviousFrontIndex);

            // Right side
            sideDeltaX = rightX - previousRightX;
            // Mirror of the left wall: (−rowHeight, dx) gives (−1, 0) for a vertical right edge.
            Vector2 rightSideNormal = new Vector2(-rowHeight, sideDeltaX);
            rightSideNormal.Normalize();

            vertices.AddVector3(previousRightX, previousY, -MiniCardHalfThickness);
            normals.AddVector3(rightSideNormal.x, rightSideNormal.y, 0.0);
            uv.AddVector2(previousRightUV.x, previousRightUV.y);
            int rightSidePreviousBackIndex = vertexCount++;

            vertices.AddVector3(previousRightX, previousY, MiniCardHalfThickness);
            normals.AddVector3(rightSideNormal.x, rightSideNormal.y, 0.0);
            uv.AddVector2(previousRightUV.x, previousRightUV.y);
            int rightSidePreviousFrontIndex = vertexCount++;

            vertices.AddVector3(rightX, rowY, -MiniCardHalfThickness);
            normals.AddVector3(rightSideNormal.x, rightSideNormal.y, 0.0);
            uv.AddVector2(rightUV.x, rightUV.y);
            int rightSideBackIndex = vertexCount++;

            trianglesFront.AddTriangle(rightSidePreviousBackIndex, rightSidePreviousFrontIndex, rightSideBackIndex);

            vertices.AddVector3(rightX, rowY, MiniCardHalfThickness);
            normals.AddVector3(rightSideNormal.x, rightSideNormal.y, 0.0);
            uv.AddVector2(rightUV.x, rightUV.y);
            int rightSideFrontIndex = vertexCount++;

            trianglesFront.AddTriangle(rightSidePreviousFrontIndex, rightSideFrontIndex, rightSideBackIndex);

            // Carry this row forward as the lower edge of the next band.
            previousLeftX = leftX;
            previousRightX = rightX;
            previousLeftUV = leftUV;
            previousRightUV = rightUV;
            previousY = rowY;
            previousLeftFrontIndex = leftFrontIndex;
            previousRightFrontIndex = rightFrontIndex;
            previousLeftBackIndex = leftBackIndex;
            previousRightBackIndex = rightBackIndex;
        }

        // Top
        vertices.AddVector3(previousLeftX, previousY, MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(previousLeftUV.x, previousLeftUV.y);
        int topLeftFrontIndex = vertexCount++;

        vertices.AddVector3(previousRightX, previousY, MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(previousRightUV.x, previousRightUV.y);
        int topRightFrontIndex = vertexCount++;

        vertices.AddVector3(previousLeftX, previousY, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(previousLeftUV.x, previousLeftUV.y);
        int topLeftBackIndex = vertexCount++;

        // A flat cap with an upward normal closes the top between the last row's left and right
        // points. It goes in the front submesh like the walls.
        trianglesFront.AddTriangle(topRightFrontIndex, topLeftFrontIndex, topLeftBackIndex);

        vertices.AddVector3(previousRightX, previousY, -MiniCardHalfThickness);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(previousRightUV.x, previousRightUV.y);
        int topRightBackIndex = vertexCount++;

        trianglesFront.AddTriangle(topRightBackIndex, topRightFrontIndex, topLeftBackIndex);

        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.uv = uv.ToArray();
        // Face, wall and top triangles go to submesh 0 and the back face to submesh 1, as for the
        // cards.
        result.SetTriangles(trianglesFront.ToArray(), MeshFactory.CardFrontIndex);
        result.SetTriangles(trianglesBack.ToArray(), MeshFactory.CardBackIndex);
        result.RecalculateBounds();

        // Returned without being stored, so each call allocates a new mesh that the caller owns.
        return result;
    }

    /// <summary>
    /// Builds the token body. It has a rounded outer edge and vertical side like the miniature
    /// base, but instead of a flat top an inner wall drops from the rim at y = 0.12 to a recessed
    /// floor at y = 0.03. Floor and inner wall share the rim radius edgeRadius, matching the disc
    /// from CreateTokenFace. Each slice adds 11 vertices and 16 triangles, giving 530 vertices and
    /// 768 triangles, and the seam after the loop joins slice 47 to slice 0.
    /// </summary>
    private void CreateTokenBase(int sizeCategory)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();
        Mesh result = new Mesh();

        // Category 1 gives topRadius 0.48 and edgeRadius 0.432; the rounding radius and inset
        // height do not scale.
        double topRadius = TokenRadius * groundImpactOfSize;
        double edgeRadius = topRadius - TokenRoundRadius;
        int vertexCount = 0;

        // Rim first corner
        vertices.AddVector3(0.0, TokenThickness, edgeRadius);
        // This rim vertex only starts the rounded arc; the inner wall gets its own copy at the
        // same point with an inward normal.
        normals.AddVector3(0.0, 1.0, 0.0);
        int rimFirstIndex = vertexCount++;

        // Inset centre
        vertices.AddVector3(0.0, TokenInsetHeight, 0.0);
        normals.AddVector3(0.0, 1.0, 0.0);
        int insetCentreIndex = vertexCount++;

        vertices.AddVector3(0.0, TokenInsetHeight, edgeRadius);
        normals.AddVector3(0.0, 1.0, 0.0);
        int insetFirstIndex = vertexCount++;

        int insetLastIndex = insetFirstIndex;

        // Inner wall
        vertices.AddVector3(0.0, TokenThickness, edgeRadius);
        // Inner wall normals point toward the centre, since this wall faces into the dish.
        normals.AddVector3(0.0, 0.0, -1.0);
        int innerWallFirstTopIndex = vertexCount++;

        int innerWallLastTopIndex = innerWallFirstTopIndex;

        vertices.AddVector3(0.0, TokenInsetHeight, edgeRadius);
        normals.AddVector3(0.0, 0.0, -1.0);
        int innerWallFirstBottomIndex = vertexCount++;

        int innerWallLastBottomIndex = innerWallFirstBottomIndex;

        // Side
        vertices.AddVector3(0.0, TokenBaseSideHeight, topRadius);
        normals.AddVector3(0.0, 0.0, 1.0);
        int sideFirstTopIndex = vertexCount++;

        vertices.AddVector3(0.0, 0.0, topRadius);
        normals.AddVector3(0.0, 0.0, 1.0);
        int sideFirstBottomIndex = vertexCount++;

        int sideLastTopIndex = sideFirstTopIndex;
        int sideLastBottomIndex = sideFirstBottomIndex;

        // Rounded corner first
        int[] roundCornerTopIndices = new int[MeshFactory.TokenRoundSegments];
        // The arc starts at the rim vertex with its upward normal, as on the miniature base.
        roundCornerTopIndices[0] = rimFirstIndex;
        for (int i = 1; i < TokenRoundSegments; i++)
        {
            double theta = (Math.PI / 2) * i / TokenRoundSegments;
            double z = edgeRadius + (TokenRoundRadius * Math.Sin(theta));
            double y = TokenBaseSideHeight + (TokenRoundRadius * Math.Cos(theta));
            vertices.AddVector3(0.0, y, z);
            normals.AddVector3(0.0, Math.Cos(theta), Math.Sin(theta));
            roundCornerTopIndices[i] = vertexCount++;
        }

        int[] previousTopIndices = new int[MeshFactory.TokenRoundSegments];
        for (int i = 0; i < TokenRoundSegments; i++)
        {
            previousTopIndices[i] = roundCornerTopIndices[i];
        }

        // Bottom
        vertices.AddVector3(0.0, 0.0, 0.0);
        normals.AddVector3(0.0, -1.0, 0.0);
        int bottomCentreIndex = vertexCount++;

        vertices.AddVector3(0.0, 0.0, topRadius);
        normals.AddVector3(0.0, -1.0, 0.0);
        int bottomFirstIndex = vertexCount++;

        int bottomLastIndex = bottomFirstIndex;

        for (int segment = 1; segment < TokenSegments; segment++)
        {
            double theta = Math.PI * 2 * segment / TokenSegments;
            double u = Math.Sin(theta);
            double v = Math.Cos(theta);
            double x = edgeRadius * u;
            double z = edgeRadius * v;

            // Rim and inset
            vertices.AddVector3(x, TokenThickness, z);
            normals.AddVector3(0.0, 1.0, 0.0);
            int rimSegmentIndex = vertexCount++;

            // Floor rim vertex directly below the rim, at the inset height.
            vertices.AddVector3(x, TokenInsetHeight, z);
            normals.AddVector3(0.0, 1.0, 0.0);
            int insetSegmentIndex = vertexCount++;

            // Fan for the recessed floor, wound like the miniature base's top.
            triangles.AddTriangle(insetCentreIndex, insetLastIndex, insetSegmentIndex);

            // Inner wall
            vertices.AddVector3(x, TokenThickness, z);
            normals.AddVector3(-u, 0.0, -v);
            int innerWallSegmentTopIndex = vertexCount++;

            vertices.AddVector3(x, TokenInsetHeight, z);
            normals.AddVector3(-u, 0.0, -v);
            int innerWallSegmentBottomIndex = vertexCount++;

            // The inner wall quad's vertex order is opposite to the outer side's, so it faces
            // inward.
            triangles.AddTriangle(innerWallSegmentTopIndex, innerWallLastBottomIndex, innerWallLastTopIndex);
            triangles.AddTriangle(innerWallSegmentTopIndex, innerWallSegmentBottomIndex, innerWallLastBottomIndex);

            // Side
            double sideX = topRadius * u;
            double sideZ = topRadius * v;

            vertices.AddVector3(sideX, TokenBaseSideHeight, sideZ);
            normals.AddVector3(u, 0.0, v);
            vertices.AddVector3(sideX, 0.0, sideZ);
            normals.AddVector3(u, 0.0, v);
            int sideSegmentTopIndex = vertexCount++;
            int sideSegmentBottomIndex = vertexCount++;

            triangles.AddTriangle(sideLastTopIndex, sideLastBottomIndex, sideSegmentBottomIndex);
            triangles.AddTriangle(sideSegmentTopIndex, sideLastTopIndex, sideSegmentBottomIndex);

            // Top round
            int[] currentTopIndices = new int[MeshFactory.TokenRoundSegments];
            // Each slice's arc runs from the rim out to the side exactly as on the miniature base.
            currentTopIndices[0] = rimSegmentIndex;
            for (int i = 1; i < TokenRoundSegments; i++)
            {
                double roundTheta = (Math.PI / 2) * i / TokenRoundSegments;
                double roundRadius = edgeRadius + (TokenRoundRadius * Math.Sin(roundTheta));
                double roundY = TokenBaseSideHeight + (TokenRoundRadius * Math.Cos(roundTheta));
                vertices.AddVector3(u * roundRadius, roundY, v * roundRadius);

                double roundUnitY = Math.Cos(roundTheta);
                double roundUnitXZ = Math.Sin(roundTheta);
                normals.AddVector3(roundUnitXZ * u, roundUnitY, roundUnitXZ * v);

                currentTopIndices[i] = vertexCount++;
                triangles.AddTriangle(previousTopIndices[i - 1], previousTopIndices[i], currentTopIndices[i]);
                triangles.AddTriangle(currentTopIndices[i - 1], previousTopIndices[i - 1], currentTopIndices[i]);
            }

            triangles.AddTriangle(previousTopIndices[TokenRoundSegments - 1], sideLastTopIndex, sideSegmentTopIndex);
            triangles.AddTriangle(currentTopIndices[TokenRoundSegments - 1], previousTopIndices[TokenRoundSegments - 1], sideSegmentTopIndex);

            // Bottom
            vertices.AddVector3(topRadius * u, 0.0, topRadius * v);
            normals.AddVector3(0.0, -1.0, 0.0);
            int bottomSegmentIndex = vertexCount++;
            // Bottom fan, listed in the reverse order of the floor fan.
            triangles.AddTriangle(bottomCentreIndex, bottomSegmentIndex, bottomLastIndex);

            insetLastIndex = insetSegmentIndex;
            innerWallLastTopIndex = innerWallSegmentTopIndex;
            innerWallLastBottomIndex = innerWallSegmentBottomIndex;
            sideLastTopIndex = sideSegmentTopIndex;
            sideLastBottomIndex = sideSegmentBottomIndex;
            for (int i = 0; i < TokenRoundSegments; i++)
            {
                previousTopIndices[i] = currentTopIndices[i];
            }
            bottomLastIndex = bottomSegmentIndex;
        }

        // Join up ends
        triangles.AddTriangle(insetCentreIndex, insetLastIndex, insetFirstIndex);
        // Closing seam joining slice 47 to slice 0 for the floor, inner wall, side, arc and
        // bottom.
        triangles.AddTriangle(innerWallFirstTopIndex, innerWallLastBottomIndex, innerWallLastTopIndex);
        triangles.AddTriangle(innerWallFirstTopIndex, innerWallFirstBottomIndex, innerWallLastBottomIndex);
        triangles.AddTriangle(sideLastTopIndex, sideLastBottomIndex, sideFirstBottomIndex);
        triangles.AddTriangle(sideFirstTopIndex, sideLastTopIndex, sideFirstBottomIndex);
        for (int i = 1; i < TokenRoundSegments; i++)
        {
            triangles.AddTriangle(previousTopIndices[i - 1], previousTopIndices[i], roundCornerTopIndices[i]);
            triangles.AddTriangle(roundCornerTopIndices[i - 1], previousTopIndices[i - 1], roundCornerTopIndices[i]);
        }
        triangles.AddTriangle(previousTopIndices[TokenRoundSegments - 1], sideLastTopIndex, sideFirstTopIndex);
        triangles.AddTriangle(roundCornerTopIndices[TokenRoundSegments - 1], previousTopIndices[TokenRoundSegments - 1], sideFirstTopIndex);
        triangles.AddTriangle(bottomCentreIndex, bottomFirstIndex, bottomLastIndex);

        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.triangles = triangles.ToArray();
        result.RecalculateBounds();

        // Stored for TokenBase to read back.
        tokenBases.Add(sizeCategory, result);
    }

    /// <summary>
    /// Builds a flat disc of radius edgeRadius at the token's top height, covering the dish's
    /// opening, with UVs mapping the circle inscribed in a square texture onto it. It uses the same
    /// 48 slices, giving 49 vertices and 48 triangles.
    /// </summary>
    private void CreateTokenFace(int sizeCategory)
    {
        float groundImpactOfSize = MeshFactory.SizeFromSizeCategory(sizeCategory);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();
        Mesh result = new Mesh();

        double edgeRadius = TokenRadius * groundImpactOfSize - TokenRoundRadius;
        int vertexCount = 0;

        // Top centre
        vertices.AddVector3(0.0, TokenThickness, 0.0);
        normals.AddVector3(0.0, 1.0, 0.0);
        // Centre of the texture; the rim vertices sit on the circle of radius 0.5 around it.
        uv.AddVector2(0.5, 0.5);
        int topCentreIndex = vertexCount++;

        // Top first corner
        vertices.AddVector3(0.0, TokenThickness, edgeRadius);
        normals.AddVector3(0.0, 1.0, 0.0);
        uv.AddVector2(0.5, 0);
        int topFirstIndex = vertexCount++;

        int topLastIndex = topFirstIndex;

        for (int segment = 1; segment < TokenSegments; segment++)
        {
            // Top
            double theta = Math.PI * 2 * segment / TokenSegments;
            double u = Math.Sin(theta);
            double v = Math.Cos(theta);
            // x is negated while U = 0.5 + 0.5 sin, so U grows toward −X as on the cards. V = 0.5
            // − 0.5 cos puts V = 0 at +Z and V = 1 at −Z. The slice at 90 degrees sits at x =
            // −edgeRadius with UV (1, 0.5).
            double x = edgeRadius * -u;
            double z = edgeRadius * v;

            vertices.AddVector3(x, TokenThickness, z);
            normals.AddVector3(0.0, 1.0, 0.0);
            uv.AddVector2(0.5 + 0.5 * u, 0.5 - 0.5 * v);
            int topSegmentFirstIndex = vertexCount++;

            // Negating x reverses the sweep direction, so the vertex order is reversed compared
            // with the base's top fan; the disc therefore faces the same way.
            triangles.AddTriangle(topSegmentFirstIndex, topLastIndex, topCentreIndex);

            topLastIndex = topSegmentFirstIndex;
        }
        // Closes the fan between the last slice and the first.
        triangles.AddTriangle(topFirstIndex, topLastIndex, topCentreIndex);

        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.uv = uv.ToArray();
        result.triangles = triangles.ToArray();
        result.RecalculateBounds();

        // Stored for TokenFace to read back.
        tokenFaces.Add(sizeCategory, result);
    }

    /// <summary>
    /// Forces the lowest rows to a minimum width around the centre. From row 0 upward, each left
    /// column above size/2 − round(0.125 × size) is lowered to that limit. Likewise each right
    /// column below size/2 − 1 + that amount is raised to it. Each pass stops at the first row
    /// already wide enough; for size 64 the limits are columns 24 and 39.
    /// </summary>
    private void AdjustColumnsForCardWidthMinimums(ref int[] leftColumns, ref int[] rightColumns, int size)
    {
        float minimumChartWidth = 0.25f;
        int columnsForMinimumChartWidth = UnityEngine.Mathf.RoundToInt(minimumChartWidth * size * 0.5f);
        int minimumColumnsFromMiddleForChartWidth = (size / 2) - columnsForMinimumChartWidth;
        int maximumColumnsFromMiddleForChartWidth = (size / 2) - 1 + columnsForMinimumChartWidth;

        for (int s = 0; s < size; s++)
        {
            if (leftColumns[s] > minimumColumnsFromMiddleForChartWidth)
            {
                leftColumns[s] = minimumColumnsFromMiddleForChartWidth;
            }
            else
            {
                break;
            }
        }
        for (int s = 0; s < size; s++)
        {
            if (rightColumns[s] < maximumColumnsFromMiddleForChartWidth)
            {
                rightColumns[s] = maximumColumnsFromMiddleForChartWidth;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Scans rows 0 to maxBottomRow inclusive for the outermost left and right columns. Then, from
    /// row 0 upward, it moves each row's edges out to that extreme until it reaches a row already
    /// there. When the extreme lies beyond the card-width columns, rows move only as far as those
    /// columns. With limits 8 and 55, left columns 30, 28, 25, 20 become 20, 20, 20, 20, stopping
    /// at row 3.
    /// </summary>
    private void AdjustColumnsNearTheBottomToProvideBase(ref int[] leftColumns, ref int[] rightColumns, int size, int maxBottomRow, UnityEngine.Color[] pixels, float minimumColourForNotClear, int minLeftColumnOnBase, int maxRightColumnOnBase) {
        int lowestLimit = size - 1;
        int highestLimit = 0;
        // lowestLimit starts at size − 1 and highestLimit at 0, so any row in range can move them
        // outward.
        for (int c = 0; c <= maxBottomRow; c++) {
            lowestLimit = System.Math.Min(lowestLimit, leftColumns[c]);
            highestLimit = System.Math.Max(highestLimit, rightColumns[c]);
        }
        for (int c = 0; c <= maxBottomRow; c++)
        {
            int col = leftColumns[c];
            if (col <= lowestLimit)
            {
                break;
            }
            else
            {
                if (lowestLimit < minLeftColumnOnBase)
                {
                    if (leftColumns[c] > minLeftColumnOnBase)
                    {
                        leftColumns[c] = minLeftColumnOnBase;
                    }
                }
                else
                {
                    leftColumns[c] = lowestLimit;
                }
            }
        }
        // Right edge: same pass mirrored, with larger columns lying further out.
        for (int c = 0; c <= maxBottomRow; c++)
        {
            int col = rightColumns[c];
            if (col >= highestLimit)
            {
                break;
            }
            else
            {
                if (highestLimit > maxRightColumnOnBase)
                {
                    if (rightColumns[c] < maxRightColumnOnBase)
                    {
                        rightColumns[c] = maxRightColumnOnBase;
                    }
                }
                else
                {
                    rightColumns[c] = highestLimit;
                }
            }
        }
    }

    /// <summary>
    /// First subtracts one from every left column, clamped at 0. Then each row from 1 up is set to
    /// the smaller of its own value and one more than either neighbour's, using the shifted values
    /// read before any change. Example: shifted columns 9, 19, 11 become 9, 10, 11, since row 1 may
    /// sit at most one column right of row 0 (10) or row 2 (12).
    /// </summary>
    private void AdjustLeftColumnsForPadding(ref int[] columns, int size)
    {
        for (int c = 0; c < size; c++) {
            columns[c] = UnityEngine.Mathf.Max(0, columns[c] - 1);
        }

        // Limits from the row above (c + 1). The top row has no row above, so it gets size − 1 and
        // only its lower neighbour constrains it.
        int[] distancesToTheRightToNotCross = new int[size];
        distancesToTheRightToNotCross[size - 1] = size - 1;
        for (int c = size - 2; c >= 0; c--) {
            int column2 = columns[c + 1];
            int column1 = columns[c];
            if (column2 + 1 < column1) {
                distancesToTheRightToNotCross[c] = column2 + 1;
            } else {
                distancesToTheRightToNotCross[c] = column1;
            }
        }
        // Limits from the row below; entry 0 is filled but never read, since the final loop starts
        // at row 1.
        int[] distancesToTheLeftToNotCross = new int[size];
        distancesToTheLeftToNotCross[0] = size - 1;
        for (int c = 1; c < size; c++) {
            int column2 = columns[c - 1];
            int column1 = columns[c];
            if (column2 + 1 < column1) {
                distancesToTheLeftToNotCross[c] = column2 + 1;
            } else {
                distancesToTheLeftToNotCross[c] = column1;
            }
        }
        // Row 0 keeps only the one-column shift.
        for (int c = 1; c < size; c++) {
            columns[c] = UnityEngine.Mathf.Min(distancesToTheRightToNotCross[c], distancesToTheLeftToNotCross[c]);
        }
    }

    /// <summary>
    /// Mirror of AdjustLeftColumnsForPadding. It adds one to each right column, capped at size − 1,
    /// then lets each row from 1 up reach to the larger of its own value and one less than either
    /// neighbour's.
    /// </summary>
    private void AdjustRightColumnsForPadding(ref int[] columns, int size) {
        for (int c = 0; c < size; c++) {
            columns[c] = UnityEngine.Mathf.Min(size - 1, columns[c] + 1);
        }

        int[] distancesToTheRightToNotCross = new int[size];
        distancesToTheRightToNotCross[size - 1] = 0;
        for (int c = size - 2; c >= 0; c--) {
            int column2 = columns[c + 1];
            int column1 = columns[c];
            if (column2 - 1 > column1) {
                distancesToTheRightToNotCross[c] = column2 - 1;
            } else {
                distancesToTheRightToNotCross[c] = column1;
            }
        }
        int[] distancesToTheLeftToNotCross = new int[size];
        distancesToTheLeftToNotCross[0] = 0;
        for (int c = 1; c < size; c++) {
            int column2 = columns[c - 1];
            int column1 = columns[c];
            if (column2 - 1 > column1) {
                distancesToTheLeftToNotCross[c] = column2 - 1;
            } else {
                distancesToTheLeftToNotCross[c] = column1;
            }
        }
        for (int c = 1; c < size; c++) {
            columns[c] = UnityEngine.Mathf.Max(distancesToTheRightToNotCross[c], distancesToTheLeftToNotCross[c]);
        }
    }

   /// <summary>
   /// Works on outline positions already converted to U fractions. The bottom entries move out to
   /// at least the base columns' U edges (8/64 = 0.125 and 56/64 = 0.875 for 64 pixels). Row 1
   /// moves to at least 0.45 − elementSize and 0.55 + elementSize. Then, from row 0 upward, left
   /// values above 0.45 drop to 0.45 and right values below 0.55 rise to 0.55 until a row already
   /// meets the bound.
   /// </summary>
   private void AdjustWidthFractionsForMinimumCardWidth(ref float[] leftWidthFractions, ref float[] rightWidthFractions, int size, ref float bottomLeftWidthFraction, ref float bottomRightWidthFraction, int minLeftColumnOnBase, int maxRightColumnOnBase, float elementSize)
    {
        float minimumChartWidth = 0.45f;
        float maximumChartWidth = 1f - minimumChartWidth;
        float minimumMiddlePixelColumn = minimumChartWidth - elementSize;
        float maximumMiddlePixelColumn = maximumChartWidth + elementSize;

        bottomLeftWidthFraction = UnityEngine.Mathf.Min(bottomLeftWidthFraction, minimumChartWidth);
        bottomRightWidthFraction = UnityEngine.Mathf.Max(bottomRightWidthFraction, maximumChartWidth);
        float minimumLeftColumnOnBase = minLeftColumnOnBase * elementSize;
        float maximumRightColumnOnBase = (maxRightColumnOnBase + 1) * elementSize;
        // Bottom row: the left fraction is lowered to at most the base's left U, and the right
        // raised to at least the base's right edge at maxRightColumnOnBase + 1. Both results are
        // also written back through the ref parameters.
        bottomLeftWidthFraction = UnityEngine.Mathf.Min(leftWidthFractions[0], minimumLeftColumnOnBase);
        bottomRightWidthFraction = UnityEngine.Mathf.Max(rightWidthFractions[0], maximumRightColumnOnBase);
        leftWidthFractions[0] = bottomLeftWidthFraction;
        rightWidthFractions[0] = bottomRightWidthFraction;

        if (leftWidthFractions[1] > minimumMiddlePixelColumn)
        {
            leftWidthFractions[1] = minimumMiddlePixelColumn;
        }
        if (rightWidthFractions[1] < maximumMiddlePixelColumn)
        {
            rightWidthFractions[1] = maximumMiddlePixelColumn;
        }

        // From row 0 upward, stopping at the first row whose left edge already reaches 0.45.
        for (int s = 0; s < size; s++)
        {
            if (leftWidthFractions[s] > minimumChartWidth)
            {
                leftWidthFractions[s] = minimumChartWidth;
            }
            else
            {
                break;
            }
        }
        for (int s = 0; s < size; s++)
        {
            if (rightWidthFractions[s] < maximumChartWidth)
            {
                rightWidthFractions[s] = maximumChartWidth;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Halves width by right shifts until it is no more than limit; widths already within limit
    /// come back unchanged. Odd widths round down, so 100 gives 50 and 200 gives 50.
    /// </summary>
    private static int MipWidthNotAbove(int width, int limit)
    {
        int mipWidth = width;
        while (mipWidth > limit)
        {
            mipWidth >>= 1;
        }
        return mipWidth;
    }

    /// <summary>
    /// Reads pixel (u, v) from a row-major array whose rows are mipSize long; v counts rows from
    /// the bottom.
    /// </summary>
    private Color ColourFromMipPixels(Color[] pixels, int mipSize, int u, int v) {
        return pixels[v * mipSize + u];
    }

    private Color32 ColourFromMipPixels(Color32[] pixels, int mipSize, int u, int v) {
        return pixels[v * mipSize + u];
    }

    /// <summary>
    /// A pixel counts as background if it is fully transparent or an exact RGBA match for the
    /// background colour; near matches count as coloured.
    /// </summary>
    private bool ColourIsClear(Color32 colour, Color32 backgroundColour) {
        return colour.a == 0 || (colour.r == backgroundColour.r && colour.g == backgroundColour.g && colour.b == backgroundColour.b && colour.a == backgroundColour.a);
    }

    /// <summary>
    /// Float version: a pixel is clear below a small alpha cutoff, or when all three colour
    /// channels exceed the given threshold. With a threshold near 1, very light pixels count as
    /// background.
    /// </summary>
    private bool ColourIsClear(Color colour, float minimumColourForNotClear)
    {
        return (colour.a < 0.0019607844f) || ((colour.r > minimumColourForNotClear) && (colour.g > minimumColourForNotClear) && (colour.b > minimumColourForNotClear));
    }

    /// <summary>
    /// Counts every full-resolution pixel and returns the colour seen most often. Ties go to
    /// whichever colour the dictionary enumeration meets first. An empty pixel array leaves the
    /// opaque black default.
    /// </summary>
    private Color32 BackgroundColour(Texture2D texture) {
        Color32 result = new Color32(0, 0, 0, 255);

        Color32[] colours = texture.GetPixels32();
        Dictionary<Color32, int> colourCounts = new Dictionary<Color32, int>();
        foreach (Color32 c in colours) {
            int count = 0;
            // TryGetValue leaves count at 0 for a new colour, so the first sighting stores 1.
            colourCounts.TryGetValue(c, out count);
            colourCounts[c] = count + 1;
        }

        int highestScore = 0;
        foreach (Color32 colour in colourCounts.Keys) {
            int score = colourCounts[colour];
            // Strict comparison: an equal count does not replace an earlier winner.
            if (score > highestScore) {
                highestScore = score;
                result = colour;
            }
        }

        return result;
    }

    /// <summary>
    /// Samples totalColumns evenly spaced points at pixel centres along row v, with bilinear
    /// filtering, and returns the index of the first non-clear one, or −1.
    /// </summary>
    private int FirstColouredColumnFromLeft(Texture2D portrait, float v, int totalColumns, float minimumColourForNotClear) {
        int colouredColumn = -1;

        float xyStep = 1f / (float)totalColumns;
        float xyStepHalved = xyStep * 0.5f;
        for (int i = 0; i < totalColumns; i++) {
            // u is the centre of pixel column i; with 4 columns the samples fall at 0.125, 0.375,
            // 0.625 and 0.875.
            float u = xyStepHalved + (i * xyStep);
            Color colour = portrait.GetPixelBilinear(u, v);
            if (!ColourIsClear(colour, minimumColourForNotClear)) {
                colouredColumn = i;
                break;
            }
        }

        return colouredColumn;
    }

    /// <summary>
    /// Scans row v left to right and returns the first column that is not background, or −1 when
    /// the whole row is background.
    /// </summary>
    private int FirstColouredColumnFromPixelsLeft(Color32[] pixels, int v, int size, Color32 backgroundColour)
    {
        int colouredColumn = -1;

        for (int i = 0; i < size; i++)
        {
            Color32 colour = ColourFromMipPixels(pixels, size, i, v);
            if (!ColourIsClear(colour, backgroundColour))
            {
                colouredColumn = i;
                break;
            }
        }

        return colouredColumn;
    }

    /// <summary>
    /// Same scan, using the threshold test on float colours.
    /// </summary>
    private int FirstColouredColumnFromPixelsLeft(Color[] pixels, int v, int size, float minimumColourForNotClear)
    {
        int colouredColumn = -1;

        for (int i = 0; i < size; i++)
        {
            Color colour = ColourFromMipPixels(pixels, size, i, v);
            if (!ColourIsClear(colour, minimumColourForNotClear))
            {
                colouredColumn = i;
                break;
            }
        }

        return colouredColumn;
    }

    /// <summary>
    /// Scans row v right to left and returns the last non-background column, or −1. It indexes the
    /// array directly, with the same row-major layout as ColourFromMipPixels.
    /// </summary>
    private int FirstColouredColumnFromPixelsRight(Color32[] pixels, int v, int size, Color32 backgroundColour)
    {
        int colouredColumn = -1;

        for (int i = size - 1; i >= 0; i--)
        {
            Color32 colour = pixels[v * size + i];
            if (!ColourIsClear(colour, backgroundColour))
            {
                colouredColumn = i;
                break;
            }
        }

        return colouredColumn;
    }

    /// <summary>
    /// Float-colour version of the right-to-left scan, using the threshold test.
    /// </summary>
    private int FirstColouredColumnFromPixelsRight(Color[] pixels, int v, int size, float minimumColourForNotClear)
    {
        int colouredColumn = -1;

        for (int i = size - 1; i >= 0; i--)
        {
            Color colour = pixels[v * size + i];
            if (!ColourIsClear(colour, minimumColourForNotClear))
            {
                colouredColumn = i;
                break;
            }
        }

        return colouredColumn;
    }

    /// <summary>
    /// Maps a size category to a scale factor: 0 gives 0.5, and any other value is used as is, so 1
    /// gives 1 and 3 gives 3.
    /// </summary>
    public static float SizeFromSizeCategory(int sizeCategory)
    {
        if (sizeCategory == 0)
        {
            return 0.5f;
        }
        return sizeCategory;
    }
}
