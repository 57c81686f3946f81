using System;
using System.Drawing;

/// <summary>
/// Represents a quadriliteral
/// </summary>
internal struct QuadrilateralMapper
{
    #region Data members

    /// <summary>
    /// Corners are stored individually; every setter below clears bValid so the cached matrices get
    /// rebuilt.
    /// </summary>
    private PointF m_topLeft;
    private PointF m_topRight;
    private PointF m_bottomLeft;
    private PointF m_bottomRight;
    private SizeF m_borderPercentages;

    /// <summary>
    /// True only while m1, m2 and m3 match the current corners and borders.
    /// </summary>
    private bool bValid;
    /// <summary>
    /// 16-element row-major 4x4 buffers, new for each rebuild: m1 maps the quad to the unit square,
    /// m2 maps the unit square to the border rectangle, m3 is their product.
    /// </summary>
    private float[] m1, m2, m3;

    #endregion

    #region Public methods

    /// <summary>
    /// Creates a new QuadrilateralMapper on the specified points
    /// </summary>
    /// <param name="tl">Top Left point</param>
    /// <param name="tr">Top Right point</param>
    /// <param name="br">Bottom right point</param>
    /// <param name="bl">Bottom Left point</param>
    /// <param name="borderPercentages">Written as fraction of image so ( 1.0, 1.0 ) means image is touching centers of acpm marks in corresponding to (TopLeft, TopRight, TopLeft, BottomLeft)</param>
    public QuadrilateralMapper(PointF tl, PointF tr, PointF br, PointF bl, SizeF borderPercentages)
    {
        // A struct constructor must assign every field; matrices are built lazily on first
        // projection.
        bValid = false;
        m1 = m2 = m3 = null;

        m_topLeft = tl;
        m_topRight = tr;
        m_bottomLeft = bl;
        m_bottomRight = br;

        m_borderPercentages = borderPercentages;
    }

    /// <summary>
    /// Converts a fraction of a rectangle to its scaled representation
    /// </summary>
    /// <param name="point">Range from (0,0) to (1,1)</param>
    /// <param name="rect">The rectangle to scale to</param>
    /// <returns>The scaled point</returns>
    private static PointF Denormalise(PointF point, RectangleF rect)
    {
        return new PointF(rect.Left + point.X * rect.Width, rect.Top + point.Y * rect.Height);
    }

    private void Invalidate()
    {
        bValid = false;
        // A copy of this struct shares the arrays, so the rebuild gets its own.
        m1 = m2 = m3 = null;
    }

    /// <summary>
    /// 4x4 row-major product C = A * B for row vectors, so a point goes through A first, then B. C
    /// must not be A or B, since it is written while they are still read.
    /// </summary>
    private void MatrixProduct(float[] A, float[] B, float[] C)
    {
        for (int i = 0; i < 4; i++)
        {
            int p = i * 4;
            for (int j = 0; j < 4; j++)
            {
                C[p + j] = A[p + 0] * B[j + 0] + A[p + 1] * B[j + 4] + A[p + 2] * B[j + 8] + A[p + 3] * B[j + 12];
            }
        }
    }

    /// <summary>
    /// Rebuilds the matrices if needed, so the first call after a corner changes costs a full
    /// rebuild.
    /// </summary>
    private void _projectPt(float x, float y, out float x2, out float y2)
    {
        buildMatrix();

        _projectPt(m3, x, y, out x2, out y2);
    }

    /// <summary>
    /// Projects a point
    /// </summary>
    /// <param name="matrix"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="x2"></param>
    /// <param name="y2"></param>
    private static void _projectPt(float[] matrix, float x, float y, out float x2, out float y2)
    {
        // Treats (x, y) as the homogeneous row vector (x, y, 0, 1).
        float[] result = new float[4];

        float z = 0f;
        float w = 1f;

        result[0] = x * matrix[0] + y * matrix[4] + z * matrix[8] + w * matrix[12];
        result[1] = x * matrix[1] + y * matrix[5] + z * matrix[9] + w * matrix[13];
        result[2] = x * matrix[2] + y * matrix[6] + z * matrix[10] + w * matrix[14];
        result[3] = x * matrix[3] + y * matrix[7] + z * matrix[11] + w * matrix[15];

        // Perspective divide; a point on the quad's vanishing line gives result[3] of 0 and an
        // infinite or NaN output.
        x2 = (result[0] / result[3]);
        y2 = (result[1] / result[3]);
    }

    /// <summary>
    /// Builds the projective map from the unit square to the quad (l0..l3), with corners
    /// (0,0),(1,0),(1,1),(0,1) going to l0,l1,l2,l3 in that order. When sx and sy are both 0 the
    /// quad is a parallelogram, g and h are 0 and the map is affine.
    /// </summary>
    private void calcSquareMatrix(float lx0, float ly0, float lx1, float ly1, float lx2, float ly2, float lx3, float ly3, float[] matrix)
    {
        float dx1 = lx1 - lx2;
        float dy1 = ly1 - ly2;
        float dx2 = lx3 - lx2;
        float dy2 = ly3 - ly2;

        float sx = lx0 - lx1 + lx2 - lx3;
        float sy = ly0 - ly1 + ly2 - ly3;
        // Denominator is zero when the two edges through l2 are parallel, which gives infinite g
        // and h.
        float g = (sx * dy2 - dx2 * sy) / (dx1 * dy2 - dx2 * dy1);
        float h = (dx1 * sy - sx * dy1) / (dx1 * dy2 - dx2 * dy1);
        float a = lx1 - lx0 + g * lx1;
        float d = lx3 - lx0 + h * lx3;
        float c = lx0;
        float b = ly1 - ly0 + g * ly1;
        float e = ly3 - ly0 + h * ly3;
        float f = ly0;

        matrix[0] = a;
        matrix[1] = b;
        // Z column and row are identity so the 2D homography fits the 4x4 layout used by
        // _projectPt.
        matrix[2] = 0f;
        matrix[3] = g;

        matrix[4] = d;
        matrix[5] = e;
        matrix[6] = 0f;
        matrix[7] = h;

        matrix[8] = 0f;
        matrix[9] = 0f;
        matrix[10] = 1f;
        matrix[11] = 0f;

        matrix[12] = c;
        matrix[13] = f;
        matrix[14] = 0f;
        matrix[15] = 1f;
    }

    /// <summary>
    /// Creates a matrix transform from a Quadrilateral to a unit square
    /// </summary>
    /// <param name="x0">X coordinate of the first point in the unit square</param>
    /// <param name="y0">Y coordinate of the first point in the unit square</param>
    /// <param name="x1">X coordinate of the second point in the unit square</param>
    /// <param name="y1">Y coordinate of the second point in the unit square</param>
    /// <param name="x2">X coordinate of the third point in the unit square</param>
    /// <param name="y2">Y coordinate of the third point in the unit square</param>
    /// <param name="x3">X coordinate of the fourth point in the unit square</param>
    /// <param name="y3">Y coordinate of the fourth point in the unit square</param>
    /// <param name="matrix">An 16-element array representing the resulting transform</param>
    public void QuadToSquare(float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3, float[] matrix)
    {
        // Builds the square-to-quad map, then inverts its 3x3 part in place to get quad-to-square.
        calcSquareMatrix(x0, y0, x1, y1, x2, y2, x3, y3, matrix);

        float a = matrix[0];
        float b = matrix[1];
        float g = matrix[3];
        float d = matrix[4];
        float e = matrix[5];
        float h = matrix[7];
        float c = matrix[12];
        float f = matrix[13];

        // reverse the matrix
        // precalc as much as possible
        float A = e - f * h;
        // Adjugate entries of the 3x3 matrix [a b g; d e h; c f 1].
        float B = c * h - d;
        float C = d * f - c * e;
        float D = f * g - b;
        float E = a - c * g;
        float F = c * b - a * f;
        float G = b * h - e * g;
        float H = d * g - a * h;
        float I = a * e - d * b;

        // make sure everything has enough precision
        float idet = 1.0f / (a * A + d * D + c * G);

        matrix[0] = A * idet;
        matrix[1] = D * idet;
        matrix[2] = 0f;
        matrix[3] = G * idet;

        matrix[4] = B * idet;
        matrix[5] = E * idet;
        matrix[6] = 0f;
        matrix[7] = H * idet;

        matrix[8] = 0f;
        matrix[9] = 0f;
        matrix[10] = 1f;
        matrix[11] = 0f;

        matrix[12] = C * idet;
        matrix[13] = F * idet;
        matrix[14] = 0f;
        // Lands in the w slot, so projected points come out scaled and the divide in _projectPt
        // removes it.
        matrix[15] = I * idet;
    }

    private void buildMatrix()
    {
        if (!bValid)
        {
            if (m1 == null)
                m1 = new float[16];
            if (m2 == null)
                m2 = new float[16];
            if (m3 == null)
                m3 = new float[16];

            this.QuadToSquare(TopLeft.X, TopLeft.Y,
                              TopRight.X, TopRight.Y,
                              BottomRight.X, BottomRight.Y,
                              BottomLeft.X, BottomLeft.Y,
                              m1);

            // Target is the unit square shrunk by the border fractions on each side: with Width
            // 0.1, corners run from 0.1 to 0.9 in x.
            this.calcSquareMatrix(BorderPercentages.Width, BorderPercentages.Height,
                              1f - BorderPercentages.Width, BorderPercentages.Height,
                              1f - BorderPercentages.Width, 1f - BorderPercentages.Height,
                              BorderPercentages.Width, 1f - BorderPercentages.Height,
                              m2);

            // m3 = m1 * m2: camera point to unit square, then into the inset square.
            this.MatrixProduct(m1, m2, m3);

            this.bValid = true;
        }
    }

    /// <summary>
    /// Returns a scaled representation of this Quadrilateral
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public PointF[] QuadrilateralPoints(RectangleF rect)
    {
        PointF[] points = new PointF[4];

        points[0] = Denormalise(this.TopLeft, rect);
        points[1] = Denormalise(this.TopRight, rect);
        points[2] = Denormalise(this.BottomRight, rect);
        points[3] = Denormalise(this.BottomLeft, rect);

        return points;
    }

    /// <summary>
    /// Returns the center of this quadrilateral
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public PointF QuadrilateralCenter(RectangleF rect)
    {
        // Plain average of the four corners, not the perspective centre.
        return Denormalise(new PointF((this.TopLeft.X + TopRight.X + BottomLeft.X + BottomRight.X) / 4f,
                                      (this.TopLeft.Y + TopRight.Y + BottomLeft.Y + BottomRight.Y) / 4f), rect);
    }

    /// <summary>
    /// Converts a point to be in terms of this quadrilateral to be in terms
    /// of a normal unit square
    /// </summary>
    /// <param name="point"></param>
    /// <param name="disallow"></param>
    /// <returns>
    /// A <see cref="PointF"/> of the newly projected point or null if
    /// <paramref name="disallow"/> is <see cref="MappingBehavior.Disallow"/> and the point
    /// would have projected out of range.
    /// </returns>
    public PointF? MapToNormalised(PointF point, MappingBehavior disallow)
    {
        return MapToRectangle(new RectangleF(0f, 0f, 1f, 1f), point, disallow);
    }

    /// <summary>
    /// Projects point into generic Rectangle
    /// </summary>
    /// <param name="rectangle">The rectangle to project to</param>
    /// <param name="point">The point to project</param>
    /// <param name="disallow"><see cref="MappingBehavior.Disallow"/> sets to null any points that map out of range (outside the rectangle)</param>
    /// <returns>A <see cref="PointF"/> of the newly projected point or null if disallow is <see cref="MappingBehavior.Disallow"/> and the point would have projected out of range</returns>
    public PointF? MapToRectangle(RectangleF rectangle, PointF point, MappingBehavior disallow)
    {
        float xPct;
        float yPct;

        _projectPt(point.X, point.Y, out xPct, out yPct);

        // Any other behaviour passes values outside 0..1 through unchanged, extrapolating beyond
        // the rectangle.
        switch (disallow)
        {
            case MappingBehavior.Truncate:
                if (xPct > 1f)
                    xPct = 1f;
                if (xPct < 0f)
                    xPct = 0f;
                if (yPct > 1f)
                    yPct = 1f;
                if (yPct < 0f)
                    yPct = 0f;
                break;

            case MappingBehavior.Disallow:
                // Boundary values 0 and 1 are allowed.
                if (xPct > 1 || xPct < 0 || yPct > 1 || yPct < 0)
                    return null;
                break;
        }

        return new PointF((float)(rectangle.Left + xPct * rectangle.Width), (float)(rectangle.Top + yPct * rectangle.Height));
    }

    #endregion

    #region Data functions

    /// <summary>
    /// Sets and gets the top left point
    /// </summary>
    public PointF TopLeft
    {
        get
        {
            return m_topLeft;
        }
        set
        {
            // Setting an equal value leaves the cached matrices valid.
            if (!m_topLeft.Equals(value))
            {
                m_topLeft = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Sets and gets the top right point
    /// </summary>
    public PointF TopRight
    {
        get
        {
            return m_topRight;
        }
        set
        {
            if (!m_topRight.Equals(value))
            {
                m_topRight = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Sets and gets the bottom left point
    /// </summary>
    public PointF BottomLeft
    {
        get
        {
            return m_bottomLeft;
        }
        set
        {
            if (!m_bottomLeft.Equals(value))
            {
                m_bottomLeft = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Sets and gets the bottom right point
    /// </summary>
    public PointF BottomRight
    {
        get
        {
            return m_bottomRight;
        }
        set
        {
            if (!m_bottomRight.Equals(value))
            {
                m_bottomRight = value;
                Invalidate();
            }
        }
    }

    ///<summary>
    ///Sets and gets the border percentages
    /// </summary>
    public SizeF BorderPercentages
    {
        get
        {
            return m_borderPercentages;
        }
        set
        {
            if (!m_borderPercentages.Equals(value))
            {
                m_borderPercentages = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Checks if this quadrilateral is valid
    /// </summary>
    public bool Valid
    {
        get
        {
            // Borders must each lie in 0..1.
            if (m_borderPercentages.Width < 0f || m_borderPercentages.Width > 1f)
                return false;
            else if (m_borderPercentages.Height < 0f || m_borderPercentages.Height > 1f)
                return false;

            // Valid if any corner is non-zero; it does not check that the corners form a usable
            // quad.
            return (!m_topLeft.IsEmpty || !m_topRight.IsEmpty || !m_bottomRight.IsEmpty || !m_bottomLeft.IsEmpty);
        }
    }

    #endregion

    #region Static functions

    /// <summary>
    /// Maps a point from a quadrilateral to a rectangle
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="topLeft"></param>
    /// <param name="rect"></param>
    /// <param name="borders"></param>
    /// <param name="disallow"></param>
    /// <returns></returns>
    public static PointF? QuadrilateralToRect(PointF a, PointF b, PointF c, PointF d, PointF topLeft, RectangleF rect, SizeF borders, MappingBehavior disallow)
    {
        // Builds a throwaway mapper, so the matrices are rebuilt on every call.
        QuadrilateralMapper q = new QuadrilateralMapper(a, b, c, d, borders);

        return q.MapToRectangle(rect, topLeft, disallow);
    }

    #endregion
}
