using UnityEngine;

/// <summary>
/// Contains a set of vertices and triangles.
/// </summary>
[System.Serializable]
public class MeshBuffer
{
	/// <summary>
	/// The Mesh for this buffer
	/// </summary>
	public Mesh mesh;

	/// <summary>
	/// The last time the mesh was updated
	/// </summary>
	float time_LastUpdate;

	/// <summary>
	/// Enabling tangents
	/// </summary>
	public bool HasTangents;

	/// <summary>
	/// How many textures per vertex are used. Each use one UV set.
	/// </summary>
	public int TextureCount=1;

	public Matrix4x4 transform = Matrix4x4.identity;

	/// <summary>
	/// Tranform applied to new vertices only. Useful for simple hierarchies: parent.matrix * child.localMatrix
	/// </summary>
	public Matrix4x4 vertextransform = Matrix4x4.identity;
	
	/// <summary>
	/// Texture coordinates (in pixels) for each vertex.
	/// </summary>
	public Vector2[][] uvcoords;
	
	/// <summary>
	/// Color of each vertex
	/// </summary>
	public Color[] colors;

	/// <summary>
	/// If set, normals will be automatically calculated when the mesh is updated. You can disable this in cases you
	/// know this will be inefficient. normals[] will then be used instead.
	/// </summary>
	public bool AutoNormals = true;
	
	/// <summary>
	/// If AutoNormals is off, this array will be used as normals.
	/// </summary>
	public Vector3[] normals;
	
	/// <summary>
	/// Xyz position of the vertex
	/// </summary>
	public Vector3[] vertices=new Vector3[0];
	
	public Vector4[] tangents;
	
	/// <summary>
	/// Vertex indicies for the triangles
	/// </summary>
	int[] Triangles=new int[0];
	
	/// <summary>
	/// Set if updating is necessary
	/// </summary>
	bool UpdateRequested = true;
	
	private int VertexCount_;
	
	/// <summary>
	/// Number of vertices.
	/// </summary>
	public int VertexCount
	{
		get { return VertexCount_; }
		private set
		{
			// Growing past capacity reallocates with 128 spare slots, so AddVertex can write at
			// the new index straight away. For example, count 128 on capacity 128 gives capacity
			// 256.
			if(value>=VertexCapacity)
				VertexCapacity = value + 128;
			VertexCount_ = value;
			UpdateRequested = true;
		}
	}

	private int TriangleCount_;
	
	/// <summary>
	/// Number of triangles in the buffer
	/// </summary>
	public int TriangleCount
	{
		get { return TriangleCount_; }
		private set
		{
			// Same rule for triangles, with capacity counted in triangles (three ints each).
			if(value>=TriangleCapacity)
				TriangleCapacity = value + 128;
			TriangleCount_ = value;
			UpdateRequested = true;
		}
	}

	/// <summary>
	///  Number of elements vertices[] contains.
	/// </summary>
	public int VertexCapacity
	{
		get { return vertices.Length; }
		set
		{
			// Only arrays in use are resized: normals only without AutoNormals, tangents only with
			// HasTangents. Set those flags before adding vertices.
			vertices = Misc.CreateArray(vertices,value);
			colors = Misc.CreateArray(colors,value);
			if(!AutoNormals)
				normals = Misc.CreateArray(normals,value);
			if(HasTangents)
				tangents = Misc.CreateArray(tangents,value);
			// uvcoords gets one array per texture. The AddVertex overloads taking uv2 or uv3 need
			// a TextureCount of at least 2 or 3.
			uvcoords = Misc.CreateArray(uvcoords,TextureCount);
			for(int i=0;i<TextureCount;i++)
				uvcoords[i] = Misc.CreateArray(uvcoords[i],value);
			// Writes the backing field, not VertexCount, so shrinking does not re-enter the count
			// setter.
			VertexCount_ = Mathf.Min(VertexCount,value);
		}
	}
	
	/// <summary>
	/// Number of triangles Triangles[] contains.
	/// </summary>
	public int TriangleCapacity
	{
		get { return Triangles.Length/3; }
		set
		{
			var next = new int[value*3];
			// Copies the first min(old, new) triangles; the rest of the new array is zero.
			int count = Mathf.Min(value,TriangleCapacity)*3;
			while(count-->0)
				next[count] = Triangles[count];
			Triangles = next;
			TriangleCount_ = Mathf.Min(TriangleCount,value);
		}
	}
	
	/// <summary>
	/// The index a new vertex would have (if added)
	/// </summary>
	/// <value>Next vertex index</value>
	public int NextVertexIndex
	{ get { return VertexCount; } }
	
	/// <summary>
	/// Add a new vertex, and returns the new vertex index
	/// </summary>
	public int AddVertex(Vector3 xyz, Vector2 uv)
	{ return AddVertex(xyz,uv,Color.white); }
	
	/// <summary>
	/// Add a new vertex, and returns the new vertex index
	/// </summary>
	public int AddVertex(Vector3 xyz, Color color)
	{
		// The count setter grows the arrays before the writes below.
		var index = VertexCount++;
		vertices[index] = vertextransform.MultiplyPoint(xyz);
		colors[index] = color;
		return index;
	}
	
	/// <summary>
	/// Add a new vertex, and returns the new vertex index
	/// </summary>
	public int AddVertex(Vector3 xyz, Vector2 uv, Color color)
	{
		var index = AddVertex(xyz,color);
		uvcoords[0][index] = uv;
		return index;
	}

	/// <summary>
	/// Add a new vertex, and returns the new vertex index
	/// </summary>
	public int AddVertex(Vector3 xyz, Vector2 uv, Vector2 uv2, Color color)
	{
		var index = AddVertex(xyz,uv,color);
		uvcoords[1][index] = uv2;
		return index;
	}

	/// <summary>
	/// Add a new vertex, and returns the new vertex index
	/// </summary>
	public int AddVertex(Vector3 xyz, Vector2 uv, Vector2 uv2, Vector2 uv3, Color color)
	{
		var index = AddVertex(xyz,uv,uv2,color);
		uvcoords[2][index] = uv3;
		return index;
	}

	/// <summary>
	/// Uses the three most recent vertices as vertex indices
	/// </summary>
	public void AddTriangle()
	{
		AddTriangle(VertexCount-3,VertexCount-2,VertexCount-1);
	}
	
	/// <summary>
	/// Adds a triangle using the given vertex indices
	/// </summary>
	public void AddTriangle(int a, int b, int c)
	{
		// Checked before TriangleCount changes, so a bad index leaves the buffer unchanged.
		if(Mathf.Min(a,Mathf.Min(b,c))<0 || Mathf.Max(a,Mathf.Max(b,c)) >= VertexCount)
		{
			Debug.LogError(a+", "+b+", "+c+", "+VertexCount);
			throw new System.IndexOutOfRangeException ();
		}
		
		var index = TriangleCount++;
		Triangles[index*3+0] = a;
		Triangles[index*3+1] = b;
		Triangles[index*3+2] = c;
	}

	/// <summary>
	/// Adds a loose triangle. Texture coordinates are not used.
	/// </summary>
	public void AddTriangle(Vector2 a,Vector2 b, Vector2 c, Color color)
	{
		var n = NextVertexIndex;
		AddVertex(a,Vector2.zero,color);
		AddVertex(b,Vector2.zero,color);
		AddVertex(c,Vector2.zero,color);
		AddTriangle(n,n+1,n+2);
	}

	/// <summary>
	/// Adds the given amount of triangles, in a circular fan. Assumes the most recent vertices.
	/// </summary>
	public void AddTriangleFan(int count, bool ConnectFirstAndLast=true)
	{
		// A connected fan needs a centre plus count rim vertices; an open fan needs count+1 rim
		// vertices. Example: count 6, connected, uses the last 7 vertices.
		AddTriangleFan(VertexCount-(count+(ConnectFirstAndLast ? 1 : 2)), count, ConnectFirstAndLast);
	}
	
	/// <summary>
	/// Adds the given amount of triangles, in a circular fan. Assumes the given vertex index.
	/// </summary>
	public void AddTriangleFan(int vertex_i, int count, bool ConnectFirstAndLast=true)
	{
		// vertex_i is the centre; the rim vertices follow it in order.
		for(int i=0;i<count-1;i++)
			AddTriangle(vertex_i,vertex_i+i+1,vertex_i+i+2);
		if(ConnectFirstAndLast)
			AddTriangle(vertex_i,vertex_i+count,vertex_i+1);
		else
			AddTriangle(vertex_i,vertex_i+count,vertex_i+count+1);
	}
	
	/// <summary>
	/// Uses the four most recent vertices to add a quad. vertices should be in CCW order
	/// </summary>
	public void AddQuad()
	{
		AddQuad(VertexCount-4,VertexCount-3,VertexCount-2,VertexCount-1);
	}
	
	/// <summary>
	/// Add a full quad, using the given vertices. Vertices should be in CCW order.
	/// </summary>
	public void AddQuad(int a, int b, int c, int d)
	{
		AddTriangle(a,b,c);
		AddTriangle(a,c,d);
	}

	/// <summary>
	/// Adds a hexagon with the given transform, UV, colors, and rotation.
	/// </summary>
	public void AddHexagon(Matrix4x4 transform, AABB texAABB, Color color, int Rotation=0)
	{
		for(int i=0;i<Hexagon.VertexCount;i++)
		{
			var uv = texAABB.RatioToAbsolute(Hexagon.VertexOffsets_UV[i]);
			// Rotation shifts positions but not UVs, so the texture turns relative to the shape.
			// It must not be negative, or % gives a negative index.
			AddVertex(transform.MultiplyPoint(Hexagon.VertexOffsets[(i+Rotation)%Hexagon.VertexCount]),uv,color);
		}
		AddHexagon();
	}
	
	/// <summary>
	/// Adds a hexagon using the most recent six vertices.
	/// </summary>
	public void AddHexagon()
	{
		// Fans four triangles out from the first of the six vertices.
		var i = VertexCount-6;
		AddTriangle(i+0,i+1,i+2);
		AddTriangle(i+0,i+2,i+3);
		AddTriangle(i+0,i+3,i+4);
		AddTriangle(i+0,i+4,i+5);
	}

	/// <summary>
	/// Sets the UV of a vertex.
	/// </summary>
	public void SetUV(Vector2 uv, int index, int textureN=0)
	{
		uvcoords[textureN][index] = uv;
	}
	
	/// <summary>
	/// Resizes the buffer if necessary, removing any excess data if possible.
	/// </summary>
	public void Condense()
	{
		VertexCapacity = VertexCount;
		TriangleCapacity = TriangleCount;
	}
	
	/// <summary>
	/// Removes all vertices and triangles and resets the vertex transform
	/// </summary>
	public void Clear()
	{
		VertexCount = 0;
		TriangleCount = 0;
		vertextransform = Matrix4x4.identity;
		// Zeroed slots past TriangleCount form degenerate (0,0,0) triangles, since the whole array
		// goes to the mesh.
		for(int i=0;i<Triangles.Length;i++)
			Triangles[i] = 0;
	}
	
	/// <summary>
	/// If UpdateRequested is set true (or Force is set), the mesh is rebuilt from the buffer.
	/// </summary>
	public void UpdateMesh(bool Force=false)
	{
		if(!UpdateRequested && !Force) return;
		
		// A second rebuild in the same frame gets a fresh Mesh rather than clearing the current
		// one.
		if(mesh==null || time_LastUpdate == Time.time)
			mesh = new Mesh();
		else mesh.Clear();
		
		if(VertexCount>0)
		{
			// Vertices go in before triangles so every index refers to an existing vertex. Whole
			// arrays are passed, including unused capacity.
			mesh.vertices = vertices;
			if(TextureCount>0)	mesh.uv = uvcoords[0];
			if(TextureCount>1)	mesh.uv2 = uvcoords[1];
			if(TextureCount>2)	mesh.uv3 = uvcoords[2];
			mesh.colors = colors;
			mesh.triangles = Triangles;
			if(mesh.vertexCount>0)
			{
				if(AutoNormals) mesh.RecalculateNormals();
				else mesh.normals = normals;

				if(HasTangents)
					mesh.tangents = tangents;
			}
		}
		
		UpdateRequested = false;
		time_LastUpdate = Time.time;
	}
	
	/// <summary>
	/// Updates the mesh
	/// </summary>
	public void Draw(Material material, int layer)
	{
		UpdateMesh();
	}
}
