/*
 * Keeps A* nodes in an ArrayList re-sorted by Node.CompareTo, which compares estimatedCost, after
 * every push and removal, so First returns the cheapest node, or null when empty.
 */
using System.Collections;

/// <summary>
/// Nodes kept sorted by estimatedCost, so First() is the cheapest.
/// </summary>
public class PriorityQueue
{
    private ArrayList nodes = new ArrayList();

    public int Length
    {
        get { return nodes.Count; }
    }

    public bool Contains(object node)
    {
        return nodes.Contains(node);
    }

    public Node First()
    {
        if (nodes.Count > 0)
            return (Node)nodes[0];
        return null;
    }

    public void Push(Node node)
    {
        nodes.Add(node);
        // ArrayList.Sort is not stable, so nodes with equal estimatedCost may come out in any
        // order.
        nodes.Sort();
    }

    public void Remove(Node node)
    {
        nodes.Remove(node);
        nodes.Sort();
    }
}
