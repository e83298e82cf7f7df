/*
 * Builds a random street grid, spawns road tiles for it and scatters special areas beside the
 * streets. GenerateCity fills the boolean matrix with the outlines of random rectangles that each
 * overlap an earlier one. DrawCity turns each street cell into a straight, corner, T or cross tile
 * chosen from its four neighbours, and puts the vehicle on the first street cell.
 * PlaceSpecialAreas splits the grid into 4 by 4 blocks and favours the blocks holding the fewest
 * areas. The three steps run in that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using System.Drawing;

public class CityGenerator : MonoBehaviour
{
    [SerializeField]
    private int minLength = 4;

    [SerializeField]
    private int maxLength = 16;

    [SerializeField]
    private int gridWidth = 64;

    [SerializeField]
    private int gridHeight = 64;

    [SerializeField]
    private int iterations = 16;

    [SerializeField]
    private int tileSize = 45;

    [SerializeField]
    private int numberOfSpecialAreas = 32;

    [SerializeField]
    private int numberOfPickupPoints = 32;

    [SerializeField]
    private GameObject straightTile;

    [SerializeField]
    private GameObject cornerTile;

    [SerializeField]
    private GameObject tJunctionTile;

    [SerializeField]
    private GameObject crossTile;

    [SerializeField]
    private GameObject vehicle;

    [SerializeField]
    private EVP.VehicleCameraController VehicleCamera;

    [SerializeField]
    private GameObject[] specialAreaObjects;

    private bool[,] matrix = new bool[0, 0];

    private System.Drawing.Rectangle mapLimits;

    private List<System.Drawing.Rectangle> rects = new List<System.Drawing.Rectangle>();

    private Vector3 startingPoint = Vector3.zero;
    private Vector2 startingPointGrid = Vector2.zero;

    private List<UnityEngine.GameObject> tiles;

    private readonly object padlock = new object();

    private int cityBlockWidth;

    private int cityBlockHeight;

    private int pickupPointsPlaced;

    private int spawnPointsCount;

    public static CityGenerator Instance { get; private set; }

    private void GenerateCity()
    {
        this.InitialiseMatrix();
        // Generating again starts from no outlines and no start point.
        this.rects.Clear();
        this.startingPoint = Vector3.zero;

        // Contains accepts a coordinate from X up to X plus Width minus 1, so both corners must
        // lie within -1 to gridWidth - 1. With gridWidth 64, a rectangle at x 40 with width 20
        // ends at 60 and passes, while width 30 ends at 70 and is rejected.
        this.mapLimits = new System.Drawing.Rectangle(-1, -1, this.gridWidth + 1, this.gridHeight + 1);
        // Integer division into a 4 by 4 block layout; a 64-cell grid gives blocks 16 wide.
        this.cityBlockWidth = this.gridWidth / 4;
        this.cityBlockHeight = this.gridHeight / 4;

        System.Drawing.Rectangle r = this.GetNewRectangle();

        for (int i = 0; i < this.iterations; i++)
        {
            // The first rectangle passes because rects is empty; each later one is redrawn until
            // it overlaps an accepted rectangle and fits the limits.
            while (!this.IsIntersecting(r))
            {
                r = this.GetNewRectangle();
            }

            this.GenerateCircularStreet(r);
            r = this.GetNewRectangle();
        }
    }

    private void InitialiseMatrix()
    {
        this.matrix = new bool[this.gridWidth, this.gridHeight];
    }

    private bool IsOutOfGrid(int x, int y)
    {
        return x < 0 || x >= this.gridWidth || y < 0 || y >= this.gridHeight;
    }

    private void GenerateCircularStreet(System.Drawing.Rectangle r)
    {
        // Right and Bottom are X plus Width and Y plus Height, and the loops include them. A
        // rectangle at (2, 4) sized 8 by 6 marks columns 2 and 10 and rows 4 and 10; outline cells
        // past the grid are skipped.
        for (int i = r.Left; i <= r.Right; i++)
        {
            for (int j = r.Top; j <= r.Bottom; j++)
            {
                if (i > r.Left && i < r.Right && j > r.Top && j < r.Bottom)
                {
                    // Won't do anything since, as default, all the cells are false...
                    continue;
                }

                if (this.IsOutOfGrid(i, j))
                {
                    continue;
                }

                this.matrix[i, j] = true;
            }
        }
    }

    private bool IsIntersecting(System.Drawing.Rectangle r)
    {
        bool result = this.rects.Count == 0;

        for (int i = 0; i < this.rects.Count && !result; i++)
        {
            result = this.rects[i].IntersectsWith(r);
        }

        // Accepted only when it overlaps an earlier rectangle and both corners lie inside mapLimits.
        result = result && this.mapLimits.Contains(new System.Drawing.Point(r.Left, r.Top)) && this.mapLimits.Contains(new System.Drawing.Point(r.Right, r.Bottom));

        if (result)
        {
            this.rects.Add(r);
        }

        return result;
    }

    private System.Drawing.Rectangle GetNewRectangle()
    {
        // Values are doubled after drawing, so every outline lies on even rows and columns, and
        // two parallel streets either share a line or leave at least one empty cell between them.
        // The integer upper bound of Range is exclusive, so with gridWidth 64 x runs from 0 to 62,
        // and with lengths 4 to 16 sizes run from 8 to 30.
        int randX = UnityEngine.Random.Range(0, this.gridWidth / 2) * 2;
        int randY = UnityEngine.Random.Range(0, this.gridHeight / 2) * 2;
        int width = UnityEngine.Random.Range(this.minLength, this.maxLength) * 2;
        int height = UnityEngine.Random.Range(this.minLength, this.maxLength) * 2;

        return new System.Drawing.Rectangle(randX, randY, width, height);
    }

    private void SetTile(int x, int y)
    {
        // Neighbour flags in the order y - 1, x - 1, y + 1, x + 1; cells outside the grid count as
        // empty.
        bool[] nbs = new bool[4] { !this.IsOutOfGrid(x, y - 1) && this.matrix[x, y - 1], !this.IsOutOfGrid(x - 1, y) && this.matrix[x - 1, y], !this.IsOutOfGrid(x, y + 1) && this.matrix[x, y + 1], !this.IsOutOfGrid(x + 1, y) && this.matrix[x + 1, y] };

        int rotation = 0;
        GameObject o = null;

        if (nbs.All(c => c))
        {
            spawnPointsCount += 4;
            o = this.crossTile;
        }
        else if (nbs.Where(c => c).Count() == 3)
        {
            spawnPointsCount += 5;
            o = this.tJunctionTile;

            // The rotation follows the missing side: a missing y + 1 gives 270, x - 1 gives 180, y
            // - 1 gives 90, and a missing x + 1 keeps 0.
            if (!nbs[2])
            {
                rotation = 270;
            }
            else if (!nbs[1])
            {
                rotation = 180;
            }
            else if (!nbs[0])
            {
                rotation = 90;
            }
        }
        else if (nbs.Where(c => c).Count() == 2)
        {
            spawnPointsCount += 6;
            
            // Opposite pairs (0 with 2, 1 with 3) give a straight tile and the other four pairs
            // give a corner; for example, neighbours at x - 1 and y + 1 give a corner at 0
            // degrees.
            if (nbs[0] && nbs[1])
            {
                o = this.cornerTile;
                rotation = -90;
            }
            else if (nbs[0] && nbs[2])
            {
                o = this.straightTile;
                rotation = 90;
            }
            else if (nbs[1] && nbs[2])
            {
                o = this.cornerTile;
                rotation = 0;
            }
            else if (nbs[1] && nbs[3])
            {
                o = this.straightTile;
                rotation = 0;
            }
            else if (nbs[2] && nbs[3])
            {
                o = this.cornerTile;
                rotation = 90;
            }
            else if (nbs[0] && nbs[3])
            {
                o = this.cornerTile;
                rotation = 180;
            }
        }

        // Grid x maps to world X and grid y to world Z, tileSize apart; tiles are parented here so
        // DrawCity can clear them.
        UnityEngine.GameObject.Instantiate(o, new Vector3(x * this.tileSize, 0.0f, y * this.tileSize), Quaternion.Euler(0, rotation, 0), this.gameObject.transform);
    }

    private Vector2 DetermineCityBlock(int x, int y)
    {
        // Both operands are int, so the division already truncates; with blocks 16 wide, cell x 37
        // falls in block 2.
        return new Vector2(Mathf.Floor(x / cityBlockWidth), Mathf.Floor(y / cityBlockHeight));
    }

    private void DrawCity()
    {
        // Removing child 0 childCount times empties the list, because DestroyImmediate removes
        // each child at once and the next one moves to index 0.
        for(int i = this.transform.childCount; i > 0; --i)
        {
            DestroyImmediate(this.transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < this.gridWidth; i++)
        {
            for (int j = 0; j < this.gridHeight; j++)
            {
                if (this.matrix[i, j])
                {
                    // The scan runs column by column, so the first street cell (lowest x, then
                    // lowest y) sets the start, moves the vehicle and records its block.
                    if (startingPoint == Vector3.zero)
                    {
                        startingPoint = new Vector3(i * tileSize, gameObject.transform.position.y, j * tileSize);
                        vehicle.transform.position = startingPoint;
                        startingPointGrid = DetermineCityBlock(i, j);
                    }
                    
                    this.SetTile(i, j);
                }
            }
        }
    }

    /// <summary>
    /// citySectorMatrix holds the area count per block at index x * 4 + y, with int.MaxValue for
    /// blocks that cannot take an area.
    /// </summary>
    private void GetRandomQuadrantForSpecialArea(int[] citySectorMatrix, int startingPointIndex, out int x, out int y)
    {
        var min = citySectorMatrix.Min();
        // When a single block holds the lowest count, min rises by one and the starting block is
        // set to it. With all counts at 1 except block 5 at 0, any block but the start whose count
        // is at most 1 can then be drawn.
        if(citySectorMatrix.Where(k => k == min).Count() == 1)
        {
            citySectorMatrix[startingPointIndex] = ++min;
        }

        x = Random.Range(0, 4);
        y = Random.Range(0, 4);

        var index = x * 4 + y;
        // Redraws until a block has at most min and is not the start; blocks at int.MaxValue are
        // skipped while any count is lower.
        while (citySectorMatrix[index] > min || index == startingPointIndex)
        {
            x = Random.Range(0, 4);
            y = Random.Range(0, 4);

            index = x * 4 + y;
        }
    }

    /// <summary>
    /// Checks y - 1, x - 1, y + 1 and x + 1 in order and moves the coordinates to the first in-grid
    /// cell with no street; on false they are left unchanged.
    /// </summary>
    private bool GetFirstEmptyCellAroundPoint(ref int cellX, ref int cellY)
    {
        var x = cellX;
        var y = cellY - 1;
        if(!IsOutOfGrid(x, y) && !matrix[x, y])
        {
            cellX = x;
            cellY = y;
            return true;
        }

        x = cellX - 1;
        y = cellY;
        if (!IsOutOfGrid(x, y) && !matrix[x, y])
        {
            cellX = x;
            cellY = y;
            return true;
        }

        x = cellX;
        y = cellY + 1;
        if (!IsOutOfGrid(x, y) && !matrix[x, y])
        {
            cellX = x;
            cellY = y;
            return true;
        }

        x = cellX + 1;
        y = cellY;
        if (!IsOutOfGrid(x, y) && !matrix[x, y])
        {
            cellX = x;
            cellY = y;
            return true;
        }

        return false;
    }

    private void GetRandomCellForSpecialArea(int x, int y, out int cellX, out int cellY)
    {
        bool done = false;
        cellX = 0;
        cellY = 0;
        while (!done)
        {
            // Retries until the drawn cell is a street with a free neighbour; the result is that
            // neighbour, which may lie just outside the block.
            cellX = x * this.cityBlockWidth + Random.Range(0, cityBlockWidth);
            cellY = y * this.cityBlockHeight + Random.Range(0, cityBlockHeight);
            if(matrix[cellX, cellY] && GetFirstEmptyCellAroundPoint(ref cellX, ref cellY))
            {
                done = true;
            }
        }
    }

    private void PlaceSpecialAreas()
    {
        int[] citySectorMatrix = Enumerable.Repeat(0, 16).ToArray();

        // A block with no street cell beside a free cell could never take an area, so it counts as full.
        for (int b = 0; b < 16; b++)
        {
            bool usable = false;
            for (int c = 0; c < cityBlockWidth * cityBlockHeight && !usable; c++)
            {
                // Block b has x b / 4 and y b % 4, matching the x * 4 + y index, and c walks its
                // cells row by row.
                int cellX = b / 4 * cityBlockWidth + c % cityBlockWidth, cellY = b % 4 * cityBlockHeight + c / cityBlockWidth;
                usable = matrix[cellX, cellY] && GetFirstEmptyCellAroundPoint(ref cellX, ref cellY);
            }
            if (!usable) citySectorMatrix[b] = int.MaxValue;
        }

        int startingPointIndex = (int)startingPointGrid.x * 4 + (int)startingPointGrid.y;

        for (int i = 0; i < numberOfSpecialAreas; i++)
        {
            int x, y;
            GetRandomQuadrantForSpecialArea(citySectorMatrix, startingPointIndex, out x, out y);

            int cellX, cellY;
            GetRandomCellForSpecialArea(x, y, out cellX, out cellY);
            GameObject.Instantiate(specialAreaObjects[UnityEngine.Random.Range(0, specialAreaObjects.Length)], new Vector3(cellX * tileSize, 0.0f, cellY * tileSize), Quaternion.identity, this.gameObject.transform);
            // Counting the area in its block steers later draws toward emptier blocks.
            citySectorMatrix[x * 4 + y] += 1;
        }
    }

    [ContextMenu("Generate!")]
    private void GenerateAndDraw()
    {
        // DrawCity reads the matrix and sets startingPointGrid, which PlaceSpecialAreas needs, so
        // the order matters.
        if (this.straightTile != null && this.cornerTile != null && this.tJunctionTile != null && this.crossTile != null)
        {
            this.GenerateCity();
            this.DrawCity();
            this.PlaceSpecialAreas();
        }
    }

    private void OnValidate()
    {
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        GenerateAndDraw();
    }

    private void Update()
    {

    }
}
