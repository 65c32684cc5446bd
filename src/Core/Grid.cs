/*
 * Builds the square grid of GridPieces that battle points and crowd checks are based on, and
 * exposes static queries through the last Grid to run Awake. Piece (x, y) is centred at m_Offset
 * plus (x, y) times m_Size, and each piece stores its distance to the grid's centre. The static
 * methods read the static instance, so a Grid must have run Awake before they are called.
 */
using Core.Entities;
using UnityEngine;

namespace Core
{
    public class Grid : MonoBehaviour
    {
        GridPiece[,] m_Pieces;
        static Grid m_Instance;

        #region Values
        [SerializeField] bool m_DrawGizmos;
        [Space, SerializeField] float m_Size;
        [SerializeField] Vector2 m_Offset;
        [SerializeField] Vector2Int m_GridSize;

        #endregion

        #region Properties
        public GridPiece this[int x, int y] => this.m_Pieces[x, y];
        public Vector2 Offset => this.m_Offset;
        public int Width => this.m_GridSize.x;
        public int Height => this.m_GridSize.y;

        #endregion

        #region Unity Methods
        /// <summary>
        /// Rebuilds the pieces whenever a value changes in the Inspector, so the gizmos follow
        /// edits outside Play mode.
        /// </summary>
        void OnValidate()
        {
            this.Awake();
        }

        void Awake()
        {
            m_Instance = this;

            this.m_Pieces = new GridPiece[this.m_GridSize.x, this.m_GridSize.y];

            // Integer division picks the centre cell. With width 4, size 2 and offset 0, the
            // centre is x = 4/2*2 = 4, which is the offset of piece 2, so an even width leans to
            // the higher middle index.
            var center = this.m_Offset + new Vector2(this.m_GridSize.x / 2 * this.m_Size, this.m_GridSize.y / 2 * this.m_Size);
            for (int x = 0; x < this.m_GridSize.x; ++x)
            {
                for (int y = 0; y < this.m_GridSize.y; ++y)
                {
                    this.m_Pieces[x, y] = new GridPiece(this.m_Size, this.m_Offset + new Vector2(x * this.m_Size, y * this.m_Size));
                    this.m_Pieces[x, y].DistanceToCenter = (this.m_Pieces[x, y].Offset - center).magnitude;
                }
            }
        }

        void OnDrawGizmos()
        {
            // If not initialized, stop drawing
            if (this.m_Pieces == null) return;

            // Draw grid representation
            foreach (var self in this.m_Pieces)
            {
                self.DrawGizmos();
            }
        }
        #endregion

        /// <summary>
        /// Counts living entities in the cell holding the position; more than four means crowded. A
        /// position outside every cell is never crowded.
        /// </summary>
        public static bool HasLotOfEnemies(Vector3 position)
        {
            var gridPiece = default(GridPiece);
            // Takes the first piece whose open square contains the position. A point lying exactly
            // on a shared edge falls in no piece.
            foreach (var self in m_Instance.m_Pieces)
            {
                if (self.IsInsideGrid(position))
                {
                    gridPiece = self;
                    break;
                }
            }

            return gridPiece != null && gridPiece.GetEntityCount() > 4;
        }

        /// <summary>
        /// Returns the centre of the piece containing the target. A target outside every piece gets
        /// Vector3.zero, not the closest piece.
        /// </summary>
        public static Vector3 GetNearest(Vector3 target)
        {
            var gridPiece = default(GridPiece);
            foreach (var self in m_Instance.m_Pieces)
            {
                if (self.IsInsideGrid(target))
                {
                    gridPiece = self;
                    break;
                }
            }

            if (gridPiece != null) return gridPiece.Offset;
            return Vector3.zero;
        }

        /// <summary>
        /// Picks a uniformly random cell and returns its centre. The integer Random.Range excludes
        /// its upper bound, so both indices stay in range.
        /// </summary>
        public static Vector3 GetRandomPosition()
        {
            var pieces = m_Instance.m_Pieces;
            var width = Random.Range(0, pieces.GetLength(0));
            var height = Random.Range(0, pieces.GetLength(1));
            return pieces[width, height].Offset;
        }
    }
}
