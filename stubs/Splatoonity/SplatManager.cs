// Stand-in for Splatoonity's SplatManager (the ink-painting sample): in place of painted textures,
// a grid of cells over the arena, each holding the colour index painted last (-1 when clean).
// UpdateScores counts each team's cells and tells the subscribers (total, bottom team, top team).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplatManager : MonoBehaviour
{
    public static SplatManager Instance;

    [Header("Arena covered by the grid (world X/Z)")]
    public Vector3 arenaCenter = Vector3.zero;
    public Vector2 arenaSize = new Vector2(20f, 30f);

    [Header("Team colours (colour indexes)")]
    public int bottomTeamColor;
    public int topTeamColor;

    private const int gridSize = 64;
    private int[] cells = new int[gridSize * gridSize];
    private List<Action<int, int, int>> subscribers = new List<Action<int, int, int>>();

    private string LogHeader { get { return "[<color=#cc00ff>" + GetType().Name + "</color>] "; } }

    void Awake()
    {
        Instance = this;
        ClearField();
    }

    public void Subscribe(Action<int, int, int> callback)
    {
        subscribers.Add(callback);
    }

    // Paints with colour the cells whose centre lies within radius of worldPos (X/Z).
    public void Paint(Vector3 worldPos, float radius, int color)
    {
        float cellX = arenaSize.x / gridSize;
        float cellZ = arenaSize.y / gridSize;
        float minX = arenaCenter.x - arenaSize.x / 2f;
        float minZ = arenaCenter.z - arenaSize.y / 2f;
        int x0 = Mathf.Max(0, Mathf.FloorToInt((worldPos.x - radius - minX) / cellX));
        int x1 = Mathf.Min(gridSize - 1, Mathf.FloorToInt((worldPos.x + radius - minX) / cellX));
        int z0 = Mathf.Max(0, Mathf.FloorToInt((worldPos.z - radius - minZ) / cellZ));
        int z1 = Mathf.Min(gridSize - 1, Mathf.FloorToInt((worldPos.z + radius - minZ) / cellZ));
        for (int z = z0; z <= z1; z++)
        {
            for (int x = x0; x <= x1; x++)
            {
                float dx = minX + (x + 0.5f) * cellX - worldPos.x;
                float dz = minZ + (z + 0.5f) * cellZ - worldPos.z;
                if (dx * dx + dz * dz <= radius * radius)
                {
                    cells[z * gridSize + x] = color;
                }
            }
        }
    }

    public IEnumerator UpdateScores()
    {
        int bottom = 0;
        int top = 0;
        foreach (int cell in cells)
        {
            if (cell == bottomTeamColor)
            {
                bottom++;
            }
            else if (cell == topTeamColor)
            {
                top++;
            }
        }
        Debug.Log(LogHeader + "Scores: " + bottom + " bottom, " + top + " top of " + cells.Length + " cells");
        foreach (Action<int, int, int> subscriber in subscribers)
        {
            subscriber(cells.Length, bottom, top);
        }
        yield break;
    }

    public void ClearField()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = -1;
        }
    }

    // There is no queue of splats waiting to be drawn here: clearing it wipes the grid.
    public void ClearSplatArray()
    {
        ClearField();
    }
}
