using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE3D;

namespace TorvoTro.OFE.Graphics.OFE3D
{
    // class Model is the implementation of an entity that modelizes a 3d model in graphic.
    public class Model : Entity
    {
        private ModelSource source;
        /// <summary>
        ///  Gets the ModelSource that accounts for this model and contains its data.
        /// </summary>
        public ModelSource Source { get { return source; } }

        /// <summary>
        /// Shared with the source rather than copied per model.
        /// </summary>
        public Entity RootBone;

        public Model(Scene scene)
            : this(scene, false, null)
        { }

        public Model(Scene scene, bool active, string fileName)
            : this(scene, active, fileName, 0, 0, 0)
        { }

        public List<Entity> Bones = new List<Entity>(); 

        public Model(Scene scene, bool active, string fileName, float x, float y, float z)
        {
            // The model joins the scene before anything else, so even a model with no file is
            // updated and drawn.
            scene.Add(this);

            Active = active;
            // A null or empty file name leaves the source null.
            if (fileName != null && fileName != string.Empty)
            {
                source = new ModelSource(fileName);
                source.Add(this);
            }

            Position.X = x;
            Position.Y = y;
            Position.Z = z;
        }

        // 3D models store default bone positions in OFE 0.2.7 but when 
        // the model is made Dead the bone positions need reset. This allows
        // corpses to animate poses upon death.
        public void ResetBones()
        {
            //This test is crucial or you can get animations distorting
            //or becoming wildly jerky as bones are not in the right places.
            if (Bones.Count != Source.Bones.Count)
            {
                return; //The bone lists are not the same count and hence are not parity
            }
            // Each bone is reset by index, so the order must match the source's bone order.
            for (int i = 0; i < Bones.Count; i++)
            {
                Bones[i].Name = Source.Bones[i].Name;
                Bones[i].Position = Source.Bones[i].Position;
                Bones[i].Rotation = Source.Bones[i].Rotation;
                Bones[i].Scale = Source.Bones[i].Scale;
            }
        }

        /// <summary>
        /// Sets the Model's source to the given ModelSource.
        /// </summary>
        public void SetSource(ModelSource source)
        {
            // The old source is always detached, but passing null leaves the old source, bones and
            // RootBone in place.
            if (this.source != null)
                this.source.Remove(this);

            if (source != null)
            {
                this.source = source;
                source.Add(this);

                // Each model gets its own bone copies so posing one instance does not move others.
                Bones.Clear();
                foreach (Entity e in source.Bones)
                {
                    Entity newBone = new Entity();
                    newBone.Name = e.Name;
                    newBone.Position = e.Position;
                    newBone.Rotation = e.Rotation;
                    newBone.Scale = e.Scale;
                    Bones.Add(newBone);
                }
                RootBone = source.RootBone;
            }
        }

        public override void Die()
        {
            if (source != null)
                source.Remove(this);

            base.Die();
        }

        internal override void Draw()
        {
            base.Draw();

            // Nothing is drawn without an active, visible model and a camera.
            if (Active == false || Visible == false || Scene.Camera == null)
                return;

            // Skip drawing if model is too far from Camera
            if (CullDistance > 0 && Vector.Distance(AbsolutePosition, Scene.Camera.AbsolutePosition) > CullDistance)
                return;

			if (source == null || source.BadFile)
				return;

            DrawCycle.SetShader(null);
            DrawCycle.SetTexture(null);
            Vector at = AbsolutePosition;
            Matrix placement = Matrix.CreateScale(Scale.X, Scale.Y, Scale.Z) * Matrix.CreateFromYawPitchRoll(Yaw, Pitch, Roll) * Matrix.CreateTranslation(at.X, at.Y, at.Z);
            // A fixed light, so that faces turned differently get different shades.
            Vector light = Vector.Normalize(new Vector(1, 2, 3));
            foreach (Mesh mesh in source.Meshes)
            {
                // The mesh sits at its bone's offset, as Ray.Intersects places it.
                Vector bone = mesh.ParentBone.AbsolutePosition;
                Matrix world = Matrix.CreateTranslation(bone.X, bone.Y, bone.Z) * placement;
                DrawCycle.World = world;
                Vertex[] vertices = new Vertex[mesh.Vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                    vertices[i] = new Vertex() { Position = mesh.Vertices[i] };
                foreach (Poly polygon in mesh.Polygons)
                {
                    Vector a = mesh.Vertices[polygon.V1] * world;
                    Vector normal = Vector.Normalize(Vector.Cross(mesh.Vertices[polygon.V2] * world - a, mesh.Vertices[polygon.V3] * world - a));
                    float shade = 0.3f + 0.7f * Math.Abs(Vector.Dot(normal, light));
                    Color color = new Color(shade, shade, shade);
                    // Poly.Out copies the vertices as it adds them, so each face can take its own colour.
                    vertices[polygon.V1].Color = vertices[polygon.V2].Color = vertices[polygon.V3].Color = color;
                    polygon.Out(vertices);
                }
            }
            DrawCycle.World = Matrix.Identity;
        }
    }
}
