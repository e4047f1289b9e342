using System;
using UnityEngine;

/// <summary>
/// One cell of the A* grid. Nodes sort by estimatedCost. reset() clears the search state and keeps
/// obstacle, so one grid can be searched again.
/// </summary>
public class Node : IComparable
{
    public Vector2 pos;
    public float nodeTotalCost;
    public float estimatedCost;
    public Node parent;
    public bool obstacle;

    public Node(Vector2 pos)
    {
        this.pos = pos;
        reset();
    }

    public void reset()
    {
        nodeTotalCost = 0.0f;
        estimatedCost = 0.0f;
        parent = null;
    }

    public int CompareTo(object obj)
    {
        Node node = (Node)obj;
        if (estimatedCost < node.estimatedCost)
            return -1;
        if (estimatedCost > node.estimatedCost)
            return 1;
        return 0;
    }
}
