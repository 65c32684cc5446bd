/*
 * Describes one square cell of the grid by its centre and side length. It tests whether a position
 * lies inside the cell and counts the living wave entities standing in it. During combat, that
 * count also sets its gizmo colour.
 */
using global::UnityEngine;
using Core.Entities;

namespace Core
{
    public class GridPiece
    {
        const int IDEAL_ENTITY_COUNT = 2;

        #region Properties

        public float Size { get; private set; }
        public Vector2 Offset { get; private set; }
        public float DistanceToCenter { get; set; }

        public GridPiece(float size, Vector2 offset)
        {
            this.Size = size;
            this.Offset = offset;
        }

        #endregion

        #region Methods
        public void DrawGizmos()
        {
            var gizmoColor = Color.green;
            if (Wave.Data != null && Wave.Data.CombatOn)
            {
                var entities = this.GetEntityCount();
                // Color.Lerp clamps its factor, so 0 entities draw green, 1 draws halfway, and 2
                // or more draw full red.
                gizmoColor = Color.Lerp(Color.green, Color.red, entities / (float)IDEAL_ENTITY_COUNT);
            }

            // Draw a rectangle, representing the Grid's piece
            Gizmosf.DrawRectangle(this.Offset, new Vector2(this.Size, this.Size), gizmoColor.SetAlpha(0.05f), gizmoColor);
        }

        public int GetEntityCount()
        {
            var count = 0;
            // Scans every wave entity on each call, so the cost grows with the number of entities
            // times the number of pieces queried.
            for (int i = 0; i < Wave.Entities.Count; i++)
            {
                var self = Wave.Entities[i];
                if (self == null
                    || !self.IsAlive
                    || !this.IsInsideGrid(self.transform.position))
                    continue;

                count++;
            }

            return count;
        }

        public bool IsInsideGrid(Vector3 position)
        {
            var x = position.x;
            var y = position.y;

            var left = this.Offset.x - (this.Size / 2);
            var right = this.Offset.x + (this.Size / 2);
            var up = this.Offset.y + (this.Size / 2);
            var down = this.Offset.y - (this.Size / 2);

            // Uses strict comparisons on x and y only, so z is ignored. For Offset (4, 2) and Size
            // 2, the inside is 3 < x < 5 and 1 < y < 3.
            if (x > left && x < right)
            {
                if (y > down && y < up)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
