/*
 * Keeps registered groups in one shared static list ordered by descending Priority, and runs each
 * group's Draw and Update over that list. A subclass joins the list by calling Init. Setting
 * Priority re-sorts the whole list. Dispose takes the group out of the list, so it is no longer
 * drawn or updated.
 */
using System;
using System.Collections.Generic;

namespace TorvoTro.OFE.Graphics
{
    public class GraphicGroup
    {
        public bool IsActive = true;

        private bool isDisposed = false;
        public virtual void Dispose() { this.dispose(true); }
        protected virtual void dispose(bool disposeNonManaged)
        {
            if (this.isDisposed) return;
            if (disposeNonManaged)
            {
                // Only explicit Dispose leaves the list; the finalizer path skips this step.
                all.Remove(this);
                GC.SuppressFinalize(this);
            }
            this.isDisposed = true;
        }
        ~GraphicGroup()
        {
            this.dispose(false);
        }

        private float priority = 1f;
        public float Priority
        {
            get { return this.priority; }
            set
            {
                this.priority = value;
                // The negated comparison sorts high priorities first, e.g. priorities 1 and 3 end
                // up ordered 3, 1. List.Sort is unstable, so groups with equal priority may swap
                // places.
                GraphicGroup.all.Sort(delegate(GraphicGroup group1, GraphicGroup group2)
                {
                    if (group1 == group2) return 0;
                    else if (group1 == null && group2 != null) return 1;
                    else if (group1 != null && group2 == null) return -1;
                    else if (group1 == null && group2 == null) return 0;
                    else return group1.Priority.CompareTo(group2.Priority) * -1;
                });
            }
        }

        protected static List<GraphicGroup> all = new List<GraphicGroup>();

        protected void Init(float priority)
        {
            // Adding before assigning Priority makes the re-sort place this group too.
            all.Add(this);
            this.Priority = priority;
        }

        protected GraphicGroup()
        {
            // Construction alone does not register the group; until Init runs, DrawAll and
            // UpdateAll skip it.
            this.BackgroundColor = Color.None;
        }

        public Texture Target { get; private set; }

        Color? backgroundColor;

        public Color? BackgroundColor
        {
            get { return this.backgroundColor; }
            set { this.backgroundColor = value; }
        }

        public void SetTarget(Texture texture)
        {
            if (texture == null) { this.Target = null; }
            else
            {
                this.Target = texture;
            }
        }

        protected virtual void Draw()
        {
        }

        internal static void DrawAll()
        {
            // A copy is walked, so a group may set its Priority or dispose itself inside Draw.
            foreach (GraphicGroup group in all.ToArray())
            {
                group.Draw();
            }
        }

        protected virtual void Update()
        {
        }

        internal static void UpdateAll()
        {
            // A copy is walked for the same reason as in DrawAll.
            foreach (GraphicGroup group in all.ToArray())
            {
                group.Update();
            }
        }
    }
}
