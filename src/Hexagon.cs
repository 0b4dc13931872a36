using UnityEngine;

/// <summary>
/// Pointy-top hexagon (vertices straight up and down) centred on Center, 1 unit wide across flat
/// edges.
/// </summary>
public struct Hexagon {

    // The flat-edge to flat-edge width of the hexagon.  Keep this as 1.0, because most other positions and sizes will be scaled in multiples of one.
    public const float Width            = 1.0f;                                         

    // The point-to-point height of the hexagon.
    public const float Height           = 1.1547005f;  // (2f / Mathf.Sqrt(3f));  

    public const float Diameter         = 1.1547005f;  //Height;                        

    // The distance from the hexagon origin to a vertex.
    public const float Radius           = 0.57735026f; //Height/2;                                                              

    // The radius that fans out perpendicular from every flattened edge.
    public const float InsideRadius     = 0.5f; // The distance from the origin to an edge.

    // The distance between the centers of the hexagons respectively stacked up in iso coordinates.
    private const float RowHeight = 0.8660254f; // Mathf.Sqrt(3f)/2;                               


    public const int VertexCount = 6;

    public static readonly Hexagon Identity         = new Hexagon();
    public static readonly Circle IdentityCircle    = new Circle( Vector2.zero, Radius );

    /// <summary>
    /// Vertices clockwise from the top; entry N is the start of edge N.
    /// </summary>
    public static readonly Vector2[] VertexOffsets = new Vector2[] {
        new Vector2( 0f,        0.57735026f ), 
        new Vector2( 0.5f,      0.28867513f ), 
        new Vector2( 0.5f,      -0.28867513f ), 
        new Vector2( 0f,        -0.57735026f ), 
        new Vector2( -0.5f,     -0.28867513f ), 
        new Vector2( -0.5f,     0.28867513f ) 
    };

    /// <summary>
    /// Spans x -0.5..0.5 and y -0.577..0.577.
    /// </summary>
    public static readonly AABB VertexAABB = new AABB( -InsideRadius,   InsideRadius,   Diameter * 0.5f,    -Diameter * 0.5f );

    public static readonly Vector2[] VertexOffsets_UV = new Vector2[] {
        new Vector2( 0.5f, 1 ), 
        new Vector2( 1, 0.75f ), 
        new Vector2( 1, 0.25f ), 
        new Vector2( 0.5f, 0 ), 
        new Vector2( 0, 0.25f ), 
        new Vector2( 0, 0.75f ) 
    };
    
    public static readonly AABB VertexAABB_UV = new AABB( 0f, 1f, 0f, Diameter );

    /// <summary>
    /// Edge midpoints clockwise; edge 0 lies between vertices 0 and 1 (upper right).
    /// </summary>
    public static readonly Vector2[] EdgeOffsets = new Vector2[] {
        new Vector2( 0.25f,     0.4330127f ),
        new Vector2( 0.5f,      0 ),
        new Vector2( 0.25f,     -0.4330127f ),
        new Vector2( -0.25f,    -0.4330127f ),
        new Vector2( -0.5f,     0 ),
        new Vector2( -0.25f,    0.4330127f )
    };

    public static readonly Vector2[] EdgeNormals = new Vector2[] {
        EdgeOffsets[0].normalized,
        EdgeOffsets[1].normalized,
        EdgeOffsets[2].normalized,
        EdgeOffsets[3].normalized,
        EdgeOffsets[4].normalized,
        EdgeOffsets[5].normalized
    };

    /// <summary>
    /// Unit direction along each edge, following the clockwise vertex order.
    /// </summary>
    public static readonly Vector2[] EdgeFacing = new Vector2[] {
        (VertexOffsets[1] - VertexOffsets[0]).normalized,
        (VertexOffsets[2] - VertexOffsets[1]).normalized,
        (VertexOffsets[3] - VertexOffsets[2]).normalized,
        (VertexOffsets[4] - VertexOffsets[3]).normalized,
        (VertexOffsets[5] - VertexOffsets[4]).normalized,
        (VertexOffsets[0] - VertexOffsets[5]).normalized
    };

    // invert a side such that NW(0-2) becomes SE(3-4) and vice versa
    public static int InvertSide( int side ) {
        // Opposite side: 0 becomes 3, 1 becomes 4, 5 becomes 2.
        return ( (side + 3) % 6 );
    }
    
    // the total number of quads in every ring from 0-N
    public static int GetCirclePopulation( int N ) {
        if ( N < 0 ) return 0;
        
        // Example: N 2 gives 2*3*3+1 = 19 tiles (1 + 6 + 12).
        return (N * (N+1) * 3) + 1;
    }

    // the total number of quads in a particular ring N
    public static int GetRingPopulation( int N ) {
        if ( N < 0 ) return 0;
        if ( N == 0 ) return 1;
        return N * 6;
    }

    /// <summary>
    /// Divides by 6 and counts how many triangular steps fit; N 7 gives 1.
    /// </summary>
    public static int GetRingNumber( int N ) {
        N /= 6;
        int j=0;
        while ( N > 0 ) {
            N -= ++j;
        }
        return j;
    }

    // calculate the coordinates of a corner cell for a corner of a ring of radius R

    public static Ordinal GetCircleCorner( int RingN, int Z ) {
        // Ring-1 tile Z+1 scaled outward by RingN lands on the matching corner of ring RingN.
        Ordinal c = Ordinal.FromSpiralIndex ( Z + 1 );
        return new Ordinal( ( c.x * RingN ), ( c.y * RingN ) );
    }

    // a grid of column X indices and row Y indices
    public struct Ordinal {
        public readonly static Ordinal zero = new Ordinal( 0, 0 );
        public readonly static Ordinal one  = new Ordinal( 1, 1 );

        public int x;
        public int y;

        // initialize using an index in the pre-calculated spiral table
        public Ordinal( int z ) {
            this = Ordinal.FromSpiralIndex( z );
        }

        // initialize as a coordinate on the hex grid
        public Ordinal( int x_, int y_ ) {
            x = x_;
            y = y_;
        }

        //==============================================================================
        //  STATIC INTERFACE

        static int table_RowStride;
        static int[,] table_ToSpiralIndex;
        static Ordinal[] table_FromSpiralIndex;
        public readonly static Ordinal[] NeighborGrid = new Ordinal[] {
            new Ordinal(  0,  1 ),
            new Ordinal(  1,  0 ),
            new Ordinal(  1, -1 ),
            new Ordinal(  0, -1 ),
            new Ordinal( -1,  0 ),
            new Ordinal( -1,  1 )
        };

        static Ordinal() {
            // set up a shared table for mapping between 2D coordinates and spiral indices
            int poolsize = Hexagon.GetCirclePopulation( 65 );

            // precalculate the coordinates of a spiral
            // starting in the center, follow each hexagonal ring around,
            // counting up from zero and storing a list of coordinates for this spiral
            // This list lets us calculate PositionXY <--> SpiralIndex almost instantly
            // (assuming we're not trying to solve for indices above some large number, like 1000)

            table_FromSpiralIndex = new Ordinal[poolsize];

            // Each ring starts one step up-left of where the previous ring started and walks six
            // sides of ringn steps, ending back on that start tile. Ring 1 begins at (0,1), so
            // index 1 is (0,1).
            int index = 1; // 0 is the center tile
            Ordinal pos = new Ordinal( 0,0 );

            for ( int ringn=1; ringn <= 65; ringn++ ) {
                
                int edgen = ringn;

                // number of tiles to cross over from one end of the ring to the other,
                // aka number of tiles in one side of hexagon ring N

                // arbitrarily chosen starting point
                // start on the left going right
                pos.x--;
                pos.y++;

                // going right
                for ( int sidestep=0; sidestep < edgen; sidestep++ ) {
                    pos.x++;
                    table_FromSpiralIndex[index++] = pos;
                }
                
                // going down
                for ( int sidestep=0; sidestep < edgen; sidestep++ ) {
                    pos.x++;
                    pos.y--;
                    table_FromSpiralIndex[index++] = pos;
                }
                
                // going lower-left
                for ( int sidestep=0; sidestep < edgen; sidestep++ ) {
                    pos.y--;
                    table_FromSpiralIndex[index++] = pos;
                }
                
                // going left
                for ( int sidestep=0; sidestep < edgen; sidestep++ ) {
                    pos.x--;
                    table_FromSpiralIndex[index++] = pos;
                }
                
                // going upper-left
                for ( int sidestep=0; sidestep < edgen; sidestep++ ) {
                    pos.x--;
                    pos.y++;
                    table_FromSpiralIndex[index++] = pos;
                }
                
                // going up
                for ( int sidestep=0; sidestep < edgen; sidestep++ ) {
                    pos.y++;
                    table_FromSpiralIndex[index++] = pos;
                }
            }

            // generate the inverse index->iso table.
            // in order to do this, we need to make an awkward 2-dimensional array.
            // coordinates range from -65 to 65 on each axis
            table_RowStride = 132;
            // Stride 132 with offset 66 maps coordinates -65..65 to 1..131; values beyond ±65 on
            // an axis throw when indexed.
            table_ToSpiralIndex = new int[table_RowStride,table_RowStride];

            // use the FromSpiralIndex list to fill out the table.
            // effectively caches every possible isocoordinate-to-index mapping for up to ring #65.
            index = 0;
            // Square cells outside ring 65 are never written and keep 0, the centre tile's index.
            while ( index < poolsize ) {
                Ordinal p = table_FromSpiralIndex[index];
                table_ToSpiralIndex[table_RowStride/2 + p.x, table_RowStride/2 + p.y] = index;
                index++;
            }
        }

        //==============================================================================
        //  INSTANCE INTERFACE

        public System.Collections.Generic.IEnumerable <Ordinal> Neighbors {
            get {
                for ( int i=0; i<6; i++ ) {
                    yield return this + Ordinal.NeighborGrid[i];
                }
            }
        }

        public Vector2 position {
            get {
                // Axial to world: (1,1) gives (1.5, 0.866).
                return new Vector2( ( 2*x + y ) * 0.5f, y * RowHeight );
            }
        }

        public Ordinal GetNeighbor( int Z ) {
            return this + Ordinal.NeighborGrid[Z];
        }

        //==============================================================================
        //  INDEXING UTILITIES
        
        public int SpiralIndex {
            get {
                // Only valid inside ring 65; see the table bounds above.
                return table_ToSpiralIndex[table_RowStride/2 + x, table_RowStride/2 + y];
            }
            set {
                this = table_FromSpiralIndex[value];
            }
        }

        public int RingNumber {
            get {
                // tiles will either be on the same zigzag diagonal (ring number is the sum of idx adds),
                //  or two will be on the same row/column (ring number is the difference + 1)
                if ( Mathf.Sign( x ) == Mathf.Sign( y ) ) {
                    return Mathf.Abs( x ) + Mathf.Abs( y );
                } else {
                    return Mathf.Max( Mathf.Abs( x ), Mathf.Abs( y ) );
                }
            }
        }

        public int RingPosition {
            get {
                // Zero-based offset of the tile within its ring; the centre gives 0.
                return Mathf.Max ( 0, SpiralIndex - Hexagon.GetCirclePopulation( RingNumber - 1 ) );
            }
        }

        public int EdgeNumber {
            get {
                // RingN is 0 for the centre, so the division below needs a non-centre tile. Edge 0
                // is the first RingN tiles of the ring.
                int RingN = RingNumber;
                int RingPosition = SpiralIndex - Hexagon.GetCirclePopulation( RingN - 1 );
                return RingPosition / RingN;
            }
        }

        public bool isCorner {
            get {
                int RingN = RingNumber;
                int RingPosition = SpiralIndex - Hexagon.GetCirclePopulation( RingN - 1 );
                // True for the last tile of each side, where the spiral turns.
                return ( RingPosition % RingN == RingN - 1 );
            }
        }

        public Ordinal StepTowards( int SpiralIndex ) {
            return StepTowards( new Ordinal( SpiralIndex ) );
        }

        public Ordinal StepTowards( Ordinal b ) {
            // Moves one tile toward b along the straight-line direction; this == b gives a zero
            // vector and stays in the nearest cell.
            return this + FromCoordinates( ( b.position - position ).normalized );
        }

        public static Ordinal FromSpiralIndex( int z ) {
            return table_FromSpiralIndex[z];
        }

        public static Ordinal FromSpiralIndex( int z, int rotation_index ) {
            Ordinal q = Ordinal.FromSpiralIndex( z );
            // z is looked up before this test, so a negative z throws rather than returning zero.
            if ( z <= 0 ) {
                return Ordinal.zero;
            }
            int RingN       = q.RingNumber;
            int RingPos     = q.RingPosition;
            
            // Each rotation step moves one side round the ring; z 1 (ring 1, position 0) with
            // rotation 2 gives position 2, index 3.
            RingPos += rotation_index * RingN;
            RingPos %= RingN * 6;
            
            return Ordinal.FromSpiralIndex( Hexagon.GetCirclePopulation( RingN - 1 ) + RingPos );
        }

        public static Ordinal FromCoordinates( Vector2 xy ) {
            // Rows are RowHeight apart. The +Radius (a tile's lower tip) and the half-tile shift per
            // row turn tile centres into cell corners so Floor picks a row and column.
            xy.y = ( xy.y + Radius ) / RowHeight;
            xy.x = xy.x / Width + 0.5f - Mathf.Floor( xy.y ) * 0.5f;

            int rowIndex = Mathf.FloorToInt( xy.y );
            int columnIndex = Mathf.FloorToInt( xy.x );

            float yFraction =  Mathf.Abs( xy.y - Mathf.Floor( xy.y ) );
            // Only the lowest third of a row can belong to the row below, across the slanted lower
            // edges.
            if ( yFraction < 0.33333334f ) {
                float xFraction = Mathf.Abs( xy.x - Mathf.Floor( xy.x ) );
                // Slanted boundary: the further xFraction is from the middle, the higher the row
                // below reaches.
                if ( Mathf.Abs( xFraction - 0.5f ) > yFraction * 1.5f ) {
                    rowIndex--;
                    if ( xFraction > 0.5f ) {
                        columnIndex++;
                    }
                }
            }

            return new Ordinal( columnIndex, rowIndex );
        }

        ////==============================================================================
        //// OPERATOR OVERLOADS

        public static implicit operator int ( Ordinal v ) {
            // Implicit, so an Ordinal can be passed wherever an int spiral index is expected.
            return v.SpiralIndex;
        }

        public static explicit operator Ordinal ( int SpiralIndex ) {
            return Ordinal.FromSpiralIndex( SpiralIndex );
        }

        public static explicit operator Ordinal ( Vector2 v ) {
            // Truncates toward zero; no world-to-grid conversion (use FromCoordinates).
            return new Ordinal( (int)v.x, (int)v.y );
        }
        
        public static Ordinal operator + ( Ordinal a, Ordinal b ) {
            return new Ordinal( a.x + b.x, a.y + b.y );
        }

        public static Ordinal operator - ( Ordinal a, Ordinal b ) {
            return new Ordinal( a.x - b.x, a.y - b.y );
        }
    }

    //==============================================================================

    public float X {
        get { return Center.x; }
        set { Center.x = value; }
    }
    
    public float Y {
        get { return Center.y; }
        set { Center.y = value; }
    }
    
    public Vector2 Center;

    public Hexagon(float x, float y) {
        Center.x = x;
        Center.y = y;
    }

    public Hexagon(Vector2 xy) {
        Center = xy;
    }

    public AABB bounds {
        // Width 1 by Height 1.1547 around the centre.
        get { return new AABB( Center, Width,Height ); }
    }

    //==============================================================================

    public bool Contains(Vector2 xy) {
        // Uses symmetry: folds the point into the upper-right quadrant relative to the centre.
        xy.y = Mathf.Abs( xy.y - Center.y );
        if ( xy.y > Radius )
            return false;

        xy.x = InsideRadius - Mathf.Abs( xy.x - Center.x );
        if ( xy.x < 0f )
            return false;

        // Above the side's vertex height (Radius/2) the slanted edge loses 0.5 of x per Radius/2 of
        // y, a slope of √3.
        return xy.x > ( xy.y - 0.28867513f ) * 1.7320508f;
    }

    public Vector2 GetVertex( int N ) {
        return Hexagon.VertexOffsets[N] + Center;
    }

    public Vector2 GetEdgeCenter( int N ) {
        return Hexagon.EdgeOffsets[N] + Center;
    }

    public int PickEdge( float radians ) {
        // Angle steps of 60 degrees, negated so indices go clockwise; the +6.5 keeps negative
        // angles positive before % 6.
        radians %= 2f * Mathf.PI;
        float edge = radians / -1.0471976f;
        return Mathf.CeilToInt( edge + 6.5f ) % 6;
    }

    public int PickEdge( Vector2 xy ) {
        return PickEdge( Misc.ToRadians( xy - Center ) );
    }

    public int PickVertex( float radians ) {
        // Vertex N sits at 90 - 60N degrees; offset by one sector so that, with CeilToInt, each
        // vertex's sector is centred on it.
        float vertex = radians / -1.0471976f + 1f;
        return Mathf.CeilToInt( vertex + 6f ) % 6;
    }

    public int PickVertex( Vector2 xy ) {
        return PickVertex( Mathf.Atan2( xy.y - Center.y, xy.x - Center.x ) );
    }

    public Vector2 GetEdgePoint( float radians ) {
        // Angle within the current 60 degree sector; the law of sines then gives the distance from
        // centre to boundary.
        float rad1 = ( radians + Mathf.PI + 0.5235988f ) % 1.0471976f;        
        float rad3 = Mathf.PI - ( rad1 + 1.0471976f );
        float dist_total = Radius / Mathf.Sin( rad3 ) * 0.8660254f;
        return new Vector2( 
                Center.x + Mathf.Cos( radians ) * dist_total,
                Center.y + Mathf.Sin( radians ) * dist_total
        );
    }

}
