/*
 * Merges sub-meshes into one new Mesh. Positions are moved by each entry's matrix, and normals and
 * tangents by its inverse-transpose. UVs are copied as they are. Triangle indices are shifted by
 * the number of vertices that come before each mesh, so they point into the joined arrays. Entries
 * with a null mesh are skipped in every pass.
 */
using UnityEngine;

/// Single Draw Call from multiple meshes.
public static class MeshCombineUtility
{
	public struct MeshInstanceData
	{
		public Mesh mesh;
		public int sub_mesh_index;
		public Matrix4x4 transform;
	}

	/// <summary>
	/// The passes must handle entries in the same order. Each one advances its offset by the whole
	/// vertex count of a mesh, which keeps positions, normals, tangents and both UV sets lined up
	/// per vertex.
	/// </summary>
	public static Mesh CombineMeshes(MeshInstanceData[] meshes, bool generate_strips)
	{
		// GetTriangles gives triangle lists, not strips, and SetTriangles takes a list, so the
		// meshes are always joined as lists: strip bridges would break the list.
		generate_strips = false;
		int vertex_count = 0;
		int index_count = 0;
		int triangle_strip_count = 0;      
		
		//Determine how much space to savew for the combined mesh, either as triangles or as triangle strips
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				vertex_count += meshes[i].mesh.vertexCount;
				if (generate_strips)
				{
					int subMeshIndices = meshes[i].mesh.GetTriangles(meshes[i].sub_mesh_index).Length;
					if (subMeshIndices > 0)
					{
						if (triangle_strip_count > 0) //Do Degenerate winding to link strips
						{ 
							if ((triangle_strip_count & 1) == 1)
								triangle_strip_count += 3;
							else
								triangle_strip_count += 2; 
						}
						triangle_strip_count += subMeshIndices;
					}
					else
					{
						generate_strips = false;
					}
				}
			}
		}
		if (!generate_strips)
		{
			for (int i = 0; i < meshes.Length; i++)
			{
				if (meshes[i].mesh != null)
				{
					// List path: the total index count sizes triangleIndices. Only the chosen
					// sub-mesh's indices are counted, but every vertex of the mesh is still
					// copied.
					index_count += meshes[i].mesh.GetTriangles(meshes[i].sub_mesh_index).Length; 
				}
			}
		}      
		
		// Every attribute array has room for all vertices. A mesh with no normals, tangents or UVs
		// leaves its block at zero, because its empty source copies nothing while the offset still
		// moves on.
		Vector3[] verts = new Vector3[vertex_count]; 
		Vector3[] normals = new Vector3[vertex_count];
		Vector4[] tangents = new Vector4[vertex_count];
		Vector2[] uv = new Vector2[vertex_count];
		Vector2[] uv1 = new Vector2[vertex_count]; 
		
		//Indices
		int[] triangleIndices = new int[index_count];
		int[] stripIndices = new int[triangle_strip_count];
		
		//Cache Vertex Data
		int offset = 0;
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				copy_vertices(meshes[i].mesh.vertexCount, meshes[i].mesh.vertices, verts, ref offset, meshes[i].transform);
			}
		}

		//Cache Normals
		offset = 0;
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				Matrix4x4 normal_matrix = meshes[i].transform;
				// The inverse-transpose keeps normals at right angles to the surface under
				// non-uniform scale; a plain matrix would tilt them.
				normal_matrix = normal_matrix.inverse.transpose;
				copy_normals(meshes[i].mesh.vertexCount, meshes[i].mesh.normals, normals, ref offset, normal_matrix);
			}
		}

		//Cache Tangents
		offset = 0;
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				Matrix4x4 normal_matrix = meshes[i].transform;
				normal_matrix = normal_matrix.inverse.transpose;
				copy_tangents(meshes[i].mesh.vertexCount, meshes[i].mesh.tangents, tangents, ref offset, normal_matrix);
			}
		}

		//Cache Uv
		offset = 0;
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				copy_vertices(meshes[i].mesh.vertexCount, meshes[i].mesh.uv, uv, ref offset);
			}
		}
		
		//Cache Uv1
		offset = 0;
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				copy_vertices(meshes[i].mesh.vertexCount, meshes[i].mesh.uv2, uv1, ref offset);
			}
		}

		int triangle_ctr = 0;
		int triangle_strip_ctr = 0;
		int vertex_ctr = 0;
		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].mesh != null)
			{
				if (generate_strips)
				{
					int[] mesh_indices = meshes[i].mesh.GetTriangles(meshes[i].sub_mesh_index);
					if (triangle_strip_ctr > 0)
					{
						// Do Degenerate winding to link strips - to make it easier for triangle strip rendring
						if((triangle_strip_ctr & 1) == 1)
						{
							
							stripIndices[triangle_strip_ctr] = stripIndices[triangle_strip_ctr - 1];
							stripIndices[triangle_strip_ctr + 1] = mesh_indices[0] + vertex_ctr;
							stripIndices[triangle_strip_ctr + 2] = mesh_indices[0] + vertex_ctr;
							triangle_strip_ctr += 3;
						}
						else
						{
							stripIndices[triangle_strip_ctr] = stripIndices[triangle_strip_ctr - 1];
							stripIndices[triangle_strip_ctr + 1] = mesh_indices[0] + vertex_ctr;
							triangle_strip_ctr += 2;
						}
					}
					for (int j = 0; j < mesh_indices.Length; j++)
					{
						stripIndices[j + triangle_strip_ctr] = mesh_indices[j] + vertex_ctr;
					}
					triangle_strip_ctr += mesh_indices.Length;
				}
				else
				{
					int[] mesh_indices = meshes[i].mesh.GetTriangles(meshes[i].sub_mesh_index);
					for (int j = 0; j < mesh_indices.Length; j++)
					{
						// Shift by vertex_ctr. If the first mesh has 4 vertices, index 2 of the
						// second mesh becomes 6.
						triangleIndices[j + triangle_ctr] = mesh_indices[j] + vertex_ctr;
					}
					triangle_ctr += mesh_indices.Length; 
				}
				
				vertex_ctr += meshes[i].mesh.vertexCount;
			}
		}
 
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		// Vertices are assigned before the triangles, so the indices are checked against the full
		// vertex array.
		mesh.vertices = verts;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.uv2 = uv1;
		mesh.tangents = tangents;

		if (generate_strips)
		{
			mesh.SetTriangles(stripIndices, 0);
		}
		else
		{
			mesh.triangles = triangleIndices;
		}

		return mesh;
    }     

    /// <summary>
    /// MultiplyPoint applies translation as well as rotation and scale. The offset moves by
    /// vertex_count, not by source.Length.
    /// </summary>
    public static void copy_vertices(int vertex_count, Vector3[] source, Vector3[] destination, ref int offset, Matrix4x4 transform) 
    {
        if (source == null || destination == null)
            return;
        for (int i = 0; i < source.Length; i++)
        {
            destination[i + offset] = transform.MultiplyPoint(source[i]);
        }
        offset += vertex_count;
    }

    public static void copy_normals(int vertex_count, Vector3[] source, Vector3[] destination, ref int offset, Matrix4x4 transform)
    {
        if (source == null || destination == null)
            return;
        for (int i = 0; i < source.Length; i++)
        {
            // MultiplyVector ignores translation, and normalizing undoes any length change from
            // scaling.
            destination[i + offset] = transform.MultiplyVector(source[i]).normalized;
        }
        offset += vertex_count;
    }

    public static void copy_vertices(int vertex_count, Vector2[] source, Vector2[] destination, ref int offset)
    {
        if (source == null || destination == null)
            return;
        for (int i = 0; i < source.Length; i++)
        {
            destination[i + offset] = source[i];
        }
        offset += vertex_count;
    } 
    
    public static void copy_tangents(int vertex_count, Vector4[] source, Vector4[] destination, ref int offset, Matrix4x4 transform)
    {
        if (source == null || destination == null)
            return;
        for (int i = 0; i < source.Length; i++)
        {
            destination[i + offset] = transform.MultiplyVector(source[i]).normalized;
            // The transform drops w, so it is copied back from the source to keep the tangent's
            // handedness sign.
            destination[i + offset].w = source[i].w;
        }
        offset += vertex_count;
    }
}
