/*
 * Checks the geometry helpers on small cases whose answers can be worked by hand: where a new
 * enemy is placed, where a segment first meets a segment, box, circle or hexagon and when it
 * misses, how a two-segment thick path is triangulated, how hexagon vertices, edges and tiles are
 * picked, and segment-to-point distance.
 */
using UnityEngine;
using Xunit;

public class GeometryTests
{
    [Fact]
    public void EnemyStartsOnTheEdgeOfTheEnlargedScreenBox()
    {
        World.Instance.NewGame();
        // The checks below treat R and T as the box's right and top, with the box centred on the
        // origin, so each spawn must lie on one of its four sides.
        AABB box = Game.bounds * 1.5f;

        for (int i = 0; i < 8; i++)
        {
            Enemy e = DotManager.Create<Enemy>();
            Vector2 p = e.position_xy;
            bool on_side = Mathf.Abs(Mathf.Abs(p.x) - box.R) < 1e-3f && Mathf.Abs(p.y) <= box.T + 1e-3f;
            bool on_top = Mathf.Abs(Mathf.Abs(p.y) - box.T) < 1e-3f && Mathf.Abs(p.x) <= box.R + 1e-3f;
            Assert.True(on_side || on_top, p.ToString());
            // The stored angle must match the angle of the position itself, rounded by the same
            // helper.
            Assert.Equal(e.position_radians, Misc.RoundRadians(Mathf.Atan2(p.y, p.x)), 3);
        }
    }

    [Fact]
    public void SegmentCrossesEachShapeNearestToItsAxis()
    {
        // A ray along the x axis from x = -5, so each expected point is where it first enters the
        // shape: the box's left side at -2, the circle's near side at 1 - 0.5 = 0.5, and the
        // hexagon's flat side at -InsideRadius.
        LineSegment ray = new LineSegment(new Vector2(-5, 0), new Vector2(5, 0));
        Vector2 p;

        Assert.True(ray.Intersects(new LineSegment(new Vector2(1, -1), new Vector2(1, 1)), out p));
        Assert.Equal(new Vector2(1, 0), p);
        Assert.True(ray.Intersects(new AABB(-2, 2, 1, -1), out p));
        Assert.Equal(new Vector2(-2, 0), p);
        Assert.True(ray.Intersects(new Circle(new Vector2(1, 0), 0.5f), out p));
        Assert.Equal(0.5f, p.x, 4);
        Assert.True(ray.Intersects(new Hexagon(0, 0), out p));
        Assert.Equal(-Hexagon.InsideRadius, p.x, 4);

        // From inside a box the segment leaves through the far edge.
        Assert.True(new LineSegment(Vector2.zero, new Vector2(0, 10)).Intersects(new AABB(-2, 2, 1, -1), out p));
        // Starting at the origin inside the box, the segment can only leave through the top edge,
        // at y = 1.
        Assert.Equal(new Vector2(0, 1), p);
    }

    [Fact]
    public void SegmentMissesShapesItDoesNotReach()
    {
        LineSegment short_ray = new LineSegment(Vector2.zero, new Vector2(0.4f, 0));
        Vector2 p;

        // The vertical segment at x = 1 lies beyond the ray's end at x = 0.4; a miss also sets the
        // point to NaN.
        Assert.False(short_ray.Intersects(new LineSegment(new Vector2(1, -1), new Vector2(1, 1)), out p));
        Assert.True(float.IsNaN(p.x));
        // A segment parallel to the ray and one unit above it.
        Assert.False(short_ray.Intersects(new LineSegment(new Vector2(0, 1), new Vector2(1, 1))));
        // The ray starts inside this box but is too short to reach any of its edges, so unlike the
        // case above it gives no crossing.
        Assert.False(short_ray.Intersects(new AABB(-2, 2, 1, -1)));
        Assert.False(short_ray.Intersects(new Circle(new Vector2(3, 0), 0.5f)));
        Assert.False(short_ray.Intersects(new Hexagon(3, 0)));
    }

    [Fact]
    public void ThickPathJoinsTwoSegmentsAtTheirMitredCorner()
    {
        LineSegmentPath path = new LineSegmentPath();
        path.Add(new Vector2(0, 0));
        path.Add(new Vector2(1, 0));
        path.Add(new Vector2(1, 1));

        // A width of 0.2 puts each edge 0.1 from the centre line. At the left turn at (1,0), the
        // mitred inner corner is (0.9,0.1) and the outer corner is (1.1,-0.1).
        Vector2[] t = path.GenerateTriangles(0.2f);

        // The inner and outer corners of the turn end the first quad and start the second.
        Assert.True((t[3] - new Vector2(0.9f, 0.1f)).magnitude < 1e-4f, t[3].ToString());
        Assert.True((t[2] - new Vector2(1.1f, -0.1f)).magnitude < 1e-4f, t[2].ToString());
        // The second quad reuses both corner points exactly, so no gap opens at the turn.
        Assert.Equal(t[3], t[6]);
        Assert.Equal(t[2], t[7]);
    }
    [Fact]
    public void HexagonContainsPicksAndMapsPointsNearItsVertices()
    {
        Hexagon h = new Hexagon(0, 0);
        // Inside, below the top vertex; outside, beside it.
        Assert.True(h.Contains(new Vector2(0, 0.55f)));
        // A point 0.1 to the side at the same height falls outside the slanted edges near the top
        // vertex.
        Assert.False(h.Contains(new Vector2(0.1f, 0.55f)));

        // Below the centre tile's centre, above its lower tip: still the centre tile.
        Hexagon.Ordinal o = Hexagon.Ordinal.FromCoordinates(new Vector2(0, -0.55f));
        Assert.Equal((0, 0), (o.x, o.y));

        // 50 degrees is nearest vertex 1 (30 degrees), not vertex 0 (90 degrees).
        Assert.Equal(1, h.PickVertex(50f * Mathf.Deg2Rad));
        // 80 degrees is 10 from vertex 0 and 50 from vertex 1, which fits vertex 0 pointing up and
        // each further vertex being 60 degrees clockwise.
        Assert.Equal(0, h.PickVertex(80f * Mathf.Deg2Rad));

        // The edge is picked from the hexagon's own centre: straight right of it is edge 1.
        Hexagon away = new Hexagon(5, 5);
        // With that numbering, edge 1 lies between the vertices at 30 and -30 degrees (straight
        // right), and edge 4 lies between -150 and 150 degrees (straight left).
        Assert.Equal(1, away.PickEdge(new Vector2(5.4f, 5)));
        Assert.Equal(4, away.PickEdge(new Vector2(4.6f, 5)));
    }

    [Fact]
    public void SegmentDistanceIsNeverNegative()
    {
        LineSegment s = new LineSegment(Vector2.zero, new Vector2(2, 0));

        Assert.Equal(0.5f, s.DistanceTo(new Vector2(1, 0.5f)), 4);
        // Points on either side of the segment give the same distance.
        Assert.Equal(0.5f, s.DistanceTo(new Vector2(1, -0.5f)), 4);
        // Past the end of the segment, the distance is measured to the endpoint (2,0).
        Assert.Equal(1f, s.DistanceTo(new Vector2(3, 0)), 4);
    }
}
