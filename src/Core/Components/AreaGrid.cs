/*
 * Lays out evenly spaced points inside a FormationArea. Subdivide grows the row and column counts
 * until the grid holds the requested count. GetPositions then spreads the points over the area's
 * world extent, centres them, and maps each one through the area's transform with its extra
 * rotation and offset added. Subdivide changes Rows and Columns in place, so the grid never
 * shrinks between calls.
 */
using Core.Entities;
using UnityEngine;

namespace Core.Components
{
    public class AreaGrid
    {
        public RVector2 Area;
        public int Rows;
        public int Columns;
        private FormationArea _collider;

        private AreaGrid() { }

        public AreaGrid(FormationArea area, int rows = 1, int cols = 1)
        {
            if (rows < 1) rows = 1;
            if (cols < 1) cols = 1;

            Area = new RVector2(default, area.LocalMin, area.LocalMax);
            _collider = area;

            Rows = rows;
            Columns = cols;
        }

        public (int, int) Subdivide(int count)
        {
            if (count < 1) count = 1;
            // Adds a column when rows outnumber columns, otherwise a row; starting at 1x1 with
            // count 5 it goes to 2x1, then 2x2, then 3x2 (rows by columns), which holds 6.
            while (count > Rows * Columns)
            {
                if (Rows > Columns)
                    Columns++;
                else
                    Rows++;
            }

            return new(Rows, Columns);
        }

        public Vector2[] GetPositions(int count)
        {
            int h = 1, v = 1;
            var (rows, cols) = Subdivide(count);

            Matrix4x4 matrix = _collider.transform.localToWorldMatrix;

            matrix.SetTRS(
                matrix.GetPosition(),
                Quaternion.Euler(matrix.rotation.eulerAngles + _collider.RotationalMatrix),
                matrix.lossyScale
            );

            Vector3 min = _collider.WorldMin;
            Vector3 max = _collider.WorldMax;

            RVector2 worldAreaWithMaxAndMin = new(default, min, max);
            Vector2[] points = new Vector2[count];

            // Each step divides the extent by one more than the cell count; h runs from 1 to cols
            // and then wraps, while v increases by one, so each row fills before the next starts.
            float x = (worldAreaWithMaxAndMin.Max.x - worldAreaWithMaxAndMin.Min.x) / (cols + 1);
            float y = (worldAreaWithMaxAndMin.Max.y - worldAreaWithMaxAndMin.Min.y) / (rows + 1);
            for (int i = 0; i < count; i++)
            {
                Vector2 point = new();
                point.x = x * h - (max.x - min.x) / 2;
                point.y = y * v - (max.y - min.y) / 2;
                if (h >= cols)
                {
                    h = 1;
                    v++;
                }
                else h++;

                points[i] = matrix.MultiplyPoint(point + _collider.Offset);

                Debug.DrawLine(_collider.transform.position, points[i], Color.green, 100f);
            }

            return points;
        }
    }
}
