/* MaxFlow.cs */

#region Using Directives
using System;
using System.Collections.Generic;
#endregion

namespace orvis
{
    /// <summary>
    /// An exact minimum s-t cut by Dinic's max-flow, for the graph cut. Nodes are 0 .. count - 1; the
    /// source and the sink are the two after them. Edges are kept in pairs, an edge and its reverse.
    /// </summary>
    internal sealed class MaxFlow
    {
        private readonly int source, sink;
        private readonly int[] firstEdge;
        private readonly List<int> nextEdge = new List<int>();
        private readonly List<int> target = new List<int>();
        private readonly List<double> residual = new List<double>();

        internal MaxFlow(int count)
        {
            source = count;
            sink = count + 1;
            firstEdge = new int[count + 2];
            for (int i = 0; i < firstEdge.Length; i++)
                firstEdge[i] = -1;
        }

        internal void addEdge(int from, int to, double capacity, double reverseCapacity)
        {
            addArc(from, to, capacity);
            addArc(to, from, reverseCapacity);
        }

        /// <summary>
        /// Links a node to the source and the sink. Whatever both links carry is cut either way, so
        /// only the difference is kept.
        /// </summary>
        internal void addTerminals(int node, double fromSource, double toSink)
        {
            double common = Math.Min(fromSource, toSink);
            if (fromSource > common)
                addEdge(source, node, fromSource - common, 0);
            if (toSink > common)
                addEdge(node, sink, toSink - common, 0);
        }

        /// <summary>Runs the max-flow and tells, for each node, whether it ends on the source's side.</summary>
        internal bool[] sourceSide()
        {
            int count = firstEdge.Length;
            int[] level = new int[count], current = new int[count], path = new int[count];
            while (buildLevels(level))
            {
                Array.Copy(firstEdge, current, count);
                int depth = 0, node = source;
                while (true)
                {
                    if (node == sink)
                    {
                        double flow = double.MaxValue;
                        for (int i = 0; i < depth; i++)
                            flow = Math.Min(flow, residual[path[i]]);
                        int saturated = depth;
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            residual[path[i]] -= flow;
                            residual[path[i] ^ 1] += flow;
                            if (residual[path[i]] <= 0)
                                saturated = i;
                        }
                        // Back up to the tail of the first saturated edge.
                        depth = saturated;
                        node = depth == 0 ? source : target[path[depth - 1]];
                        continue;
                    }
                    int edge = current[node];
                    while (edge >= 0 && !(residual[edge] > 0 && level[target[edge]] == level[node] + 1))
                        edge = nextEdge[edge];
                    current[node] = edge;
                    if (edge >= 0)
                    {
                        path[depth++] = edge;
                        node = target[edge];
                    }
                    else
                    {
                        // A dead end: leave it out of this phase and retreat one edge.
                        if (node == source)
                            break;
                        level[node] = -1;
                        depth--;
                        node = target[path[depth] ^ 1];
                        current[node] = nextEdge[current[node]];
                    }
                }
            }
            // The last search, which no longer reached the sink, leveled what the source still reaches.
            bool[] side = new bool[source];
            for (int i = 0; i < source; i++)
                side[i] = level[i] >= 0;
            return side;
        }

        private void addArc(int from, int to, double capacity)
        {
            target.Add(to);
            residual.Add(capacity);
            nextEdge.Add(firstEdge[from]);
            firstEdge[from] = target.Count - 1;
        }

        /// <summary>Breadth-first levels from the source over edges with capacity left.</summary>
        private bool buildLevels(int[] level)
        {
            for (int i = 0; i < level.Length; i++)
                level[i] = -1;
            Queue<int> queue = new Queue<int>();
            level[source] = 0;
            queue.Enqueue(source);
            while (queue.Count > 0)
            {
                int node = queue.Dequeue();
                for (int edge = firstEdge[node]; edge >= 0; edge = nextEdge[edge])
                    if (residual[edge] > 0 && level[target[edge]] < 0)
                    {
                        level[target[edge]] = level[node] + 1;
                        queue.Enqueue(target[edge]);
                    }
            }
            return level[sink] >= 0;
        }
    }
}
