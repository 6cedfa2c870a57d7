using System.Collections.Generic;
using System.Linq;


namespace TorvoTro.OFE.Graphics.OFE3D
{
	/// <summary>
	/// Pools child Models in fixed slots; inactive slots are reused by Add before any new Model is
	/// created.
	/// </summary>
	public class CompoundModel : Entity
	{
	
		#region Intialisation ...
		/// <summary>
		/// Capacity counts every pooled slot, active or not, so it can exceed Count.
		/// </summary>
		public int Capacity { get { return models.Count; } }
		public int Count { get { return count; } }

		List<Model> models;
		int count;

		public CompoundModel(Scene scene, int slots, Vector position)
		{
			// The compound joins its scene as a Model does, so its Update runs.
			scene.Add(this);
			models = new List<Model>(slots);

			for (int i = 0; i < slots; i++)
				models.Add(new Model(scene));

			Position = position;
		}
		#endregion

		#region Scenery management ...
		public void Add(ModelSource source, Vector position)
		{
			Add(source, position, 0);
		}


		public void Add(ModelSource source, Vector position, float cullDistance)
		{
			Add(source, position, Vector.Zero, Vector.One, cullDistance);
		}

		public void Add(ModelSource source, Vector position, Vector rotation, Vector scale)
		{
			Add(source, position, rotation, scale, 0);
		}

		/// <summary>
		/// Adds the 3D model based on the source to the compound model using the given
		/// x, y, z, yaw, pitch, roll, x, y and z scaling.
		/// </summary>
		public void Add(ModelSource source, Vector position, Vector rotation, Vector scale,
                        float cullDistance)
		{
            //If the source cannot load then don't create a blank model
            if (source == null)
                return;
			// Count is raised even when a slot is reused, and only Clear resets it.
			count++;
			Model mdl = getModel();
			mdl.Active = true;
			mdl.SetSource(source);
			mdl.Position = position;
			mdl.Yaw = rotation.Z;
			mdl.Pitch = rotation.X;
			mdl.Roll = rotation.Y;
			mdl.Scale = scale;
			mdl.CullDistance = cullDistance;
			// AddChild is called on every Add, including for reused slots.
			AddChild(mdl);
		}

		/// <summary>
		/// Removes any scenery from the compound model.
		/// </summary>
		public void Clear()
		{
			// Slots are deactivated and detached from their source but kept, so Capacity stays the
			// same after Clear.
			for (int i = 0; i < models.Count; i++)
			{
				models[i].Active = false;
				models[i].SetSource(null);
			}

			count = 0;
		}
		#endregion

		#region Disposal ...
		public override void Die()
		{
			foreach (Model mdl in models)
				mdl.Die();

			base.Die();
		}
		#endregion

		#region Update ...
		internal override void Update()
		{
			base.Update();

			for (int i = 0; i < models.Count; i++)
			{
				// Only active slots follow the compound's visibility; cleared slots are left
				// alone.
				if (models[i].Active)
					models[i].Visible = Visible;
			}
		}
		#endregion

		#region Utility ...
		/// <summary>
		/// Returns the first inactive slot, or grows the pool by one Model registered with the
		/// scene.
		/// </summary>
		Model getModel()
		{
			foreach (Model mdl in models)
			{
				if (!mdl.Active)
					return mdl;
			}

			Model newMdl = new Model(Scene);
			models.Add(newMdl);

			return newMdl;
		}
		#endregion
	}
}
