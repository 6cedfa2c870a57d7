using System;
using System.Collections.Generic;
using System.Linq;
using TorvoTro.OFE.Graphics.OFE3D;
using TorvoTro.OFE;

namespace TorvoTro.OFE.Graphics.OFE3D
{
	public struct Ray
	{
		public Vector Direction;
		public Vector Source;

		public Ray(Vector source, Vector direction)
		{
			Source = source;
			Direction = direction;
		}

		public static Ray PointAt(Vector source, Vector pointAt)
		{
			// Direction is not normalized, so its length is the source-to-target distance.
			return new Ray() { Source = source, Direction = pointAt - source };
		}

		public Vector? Intersects(Model model)
		{
			// A model without a source, as one made without a file name, has nothing to hit.
			if (model == null || model.Source == null || model.Source.BadFile || model.Source.Meshes.Count < 1) //model source is broken
				return null;
			Vector nearestHit = new Vector();
			bool collisionHappened = false;
			foreach (Mesh mesh in model.Source.Meshes)
			{
				Matrix meshMatrix = Matrix.CreateTranslation
					(
						mesh.ParentBone.AbsolutePosition.X,
						mesh.ParentBone.AbsolutePosition.Y,
						mesh.ParentBone.AbsolutePosition.Z
					);
				// Vertices are copied so the world transform does not change the shared mesh data.
				Vector[] vertices = new Vector[mesh.Vertices.Length];
				mesh.Vertices.CopyTo(vertices, 0);

				// Order: mesh offset from the bone, then the model's scale, its rotation and its
				// position in the scene, as Model.Draw places it.
				Matrix world = meshMatrix * Matrix.CreateScale(model.Scale.X, model.Scale.Y, model.Scale.Z) * Matrix.CreateFromYawPitchRoll(model.Yaw, model.Pitch, model.Roll) *
									Matrix.CreateTranslation(model.AbsolutePosition.X, model.AbsolutePosition.Y, model.AbsolutePosition.Z);
				for (int i = 0; i < vertices.Length; i++)
				{
					vertices[i] = Vector.Transform(vertices[i], world);
				}

				foreach (Poly polygon in mesh.Polygons)
				{
					Vector[] triangleVertices = new Vector[] { vertices[polygon.V1], vertices[polygon.V2], vertices[polygon.V3] };
					Vector edgeA = triangleVertices[1] - triangleVertices[0];
					Vector edgeB = triangleVertices[2] - triangleVertices[0];
					Vector normal = Vector.Cross(edgeA, edgeB);
					// A degenerate triangle has a zero normal and no plane, so it is skipped.
					if (normal == Vector.Zero) //Added because this edge case was arising
						continue;
					Vector originNewVertex = Source - triangleVertices[0];
					float distance = -Vector.Dot(normal, originNewVertex);
					float alignment = Vector.Dot(normal, Direction);

					// The ray is treated as parallel when the normal and direction are almost
					// perpendicular.
					if (Math.Abs(alignment) < 0.000001f)
					{
						//If we get here we are on the same plane. Since the triangles never overlap this
						//means that if distance == 0 the ray is in the plane.
						if (distance == 0)
							return Source;
					}
					else
					{
						//If we get here then the plane is in front or behind the ray source and the normal
						//direction indicates which one. If distance is positive the plane is behind the ray,
						//if negative it's in front.
						float rayToPlaneRatio = distance / alignment;
						// A negative ratio means the hit lies behind the ray source.
						if (rayToPlaneRatio < 0)
							continue;
						// Example: source (0,0,5), direction (0,0,-1), plane z=0 gives ratio 5 and
						// the hit (0,0,0).
						Vector collisionPoint = Source + Vector.Multiply(rayToPlaneRatio, Direction);

						//Now we need to check whether the collision point is inside the triangle defined
						//by vertices 0, 1 and 2. This is the actual hit test against the triangle.
						//https://www.siggraph.org/education/materials/HyperGraph/raytrace/rayplane_intersection.htm
						float dot01, dot02, dot22;

						dot01 = Vector.Dot(edgeA, edgeA);
						dot02 = Vector.Dot(edgeA, edgeB);
						dot22 = Vector.Dot(edgeB, edgeB);

						//Calculate the parameters for the formula
						Vector distanceVertice = collisionPoint - triangleVertices[0];
						float distanceDot01 = Vector.Dot(distanceVertice, edgeA);
						float distanceDot02 = Vector.Dot(distanceVertice, edgeB);
						// Negative for any non-degenerate triangle, so the division below does not
						// divide by zero.
						float denominator = dot02 * dot02 - dot01 * dot22;
						float u = (dot02 * distanceDot02 - dot22 * distanceDot01) / denominator;
						if (u < 0 || u > 1) // if u out of range, skip this triangle
							continue;
						float v = (dot02 * distanceDot01 - dot01 * distanceDot02) / denominator;
						if (v < 0 || u + v > 1) // if v out of range, skip this triangle
							continue;
						// The nearest hit to the source over all meshes is kept.
						if (collisionHappened == true)
						{
							if (Vector.Distance(Source, collisionPoint) < Vector.Distance(Source, nearestHit))
								nearestHit = collisionPoint;
						}
						else
						{
							collisionHappened = true;
							nearestHit = collisionPoint;
						}
					}
				}
			}
			if (collisionHappened == true)
				return nearestHit;
			return null;
		}

		public Vector? Intersects(Plane plane)
		{
			float? distance = IntersectDistance(plane);
			if (!distance.HasValue)
			{
				return null;
			}
			return this.Source + Vector.Multiply(distance.Value, this.Direction);
		}

		public float? IntersectDistance(Plane plane)
		{
			// A ray parallel to the plane has no single hit.
			float alignment = Vector.Dot(plane.Normal, this.Direction);
			if (alignment == 0f)
			{
				return null;
			}
			// The result is a multiple of Direction and can be negative, meaning a hit behind the
			// source. The plane holds the points p with Dot(Normal, p) + Distance = 0.
			return -(Vector.Dot(plane.Normal, this.Source) + plane.Distance) / alignment;
		}
	}
}
