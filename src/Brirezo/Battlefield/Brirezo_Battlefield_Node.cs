/*
 * Finds routes across a graph of battlefield nodes. RouteSearcher runs a best-first search from a
 * start id to a goal id, writing cost and parentNode into the shared Node objects. It returns the
 * goal node, so the caller follows parentNode links back to the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Battlefield
{
	public class Node
    {
		/// <summary>
		/// Other nodes' next arrays refer to this id, and Search looks nodes up by it.
		/// </summary>
		public readonly int id;
		public readonly int[] next;
		public readonly Vector2 position;
		/// <summary>
		/// A fixed penalty added only when picking the next node from the open list.
		/// </summary>
		public readonly float baseCost;
		public float cost;
		/// <summary>
		/// Set during Search to the node a route came from; it is null on the start node and after
		/// a reset.
		/// </summary>
		public Node parentNode;

		/// <summary>
		/// The cost is an int that is stored as a float.
		/// </summary>
		public Node(int id, int[] next, Vector2 position, int baseCost)
		{
			this.id = id;
			this.next = next;
			this.position = position;
			this.baseCost = baseCost;
		}
	}

	public class RouteSearcher
    {
		public RouteSearcher(Node[] nodes)
		{
			m_nodes = nodes;
		}

		/// <summary>
		/// Start and goal ids must both exist in the array, since their positions are used straight
		/// away. Equal ids return null, and each call wipes the results of the previous search.
		/// </summary>
		public Node Search(int startId, int goalId)
        {
            if (startId == goalId) return null;

            // *コスト初期化
            Array.ForEach(m_nodes, (Node i) =>
            {
                i.cost = 0;
                i.parentNode = null;
            });

            Node startNode = Array.Find(m_nodes, (Node i) => i.id == startId);
            Node goalNode = Array.Find(m_nodes, (Node i) => i.id == goalId);
            float beforeCost = 0;
            float distance = Vector2.Distance(startNode.position, goalNode.position);
            float beforeDistance = distance;
            // The start cost is its straight-line distance to the goal.
            startNode.cost = beforeDistance;

            // *探索用の配列を生成
            List<Node> openList = new List<Node>();
            List<Node> closeList = new List<Node>();
            openList.Add(startNode);

            while (openList.Count > 0)
            {
                // *openリストの最小ノードを取得
                Node minNode = openList.OrderBy(i => i.cost + i.baseCost).First();

                // *終点ノードにたどり着いたら探索を終了
                if (minNode.id == goalId) break;

                // *探索済みにして次のステップへ移行
                openList.Remove(minNode);
                closeList.Add(minNode);
                beforeDistance = minNode.cost;
                distance = Vector2.Distance(minNode.position, goalNode.position);
                beforeCost = beforeDistance - distance;


                foreach (var i in minNode.next)
                {
					int next = i;
                    Node nextNode = Array.Find(m_nodes, (Node j) => j.id == next);
                    // Neighbour ids with no matching node are skipped.
                    if (nextNode == null) continue;

                    // beforeCost is minNode.cost minus this same distance, so the sum works out to
                    // minNode.cost + 1. Each hop therefore adds 1 to the start's distance.
                    float cost = beforeCost + Vector2.Distance(minNode.position, goalNode.position) + 1f;

                    // *コストを設定してopenリストに追加
                    if (!openList.Contains(nextNode) && !closeList.Contains(nextNode))
                    {
                        nextNode.cost = cost;
                        nextNode.parentNode = minNode;
                        openList.Add(nextNode);
                    }

                    // *既にopenリストに登録されている場合
                    if (openList.Contains(nextNode) && nextNode.cost > cost)
                    {
                        nextNode.cost = cost;
                        nextNode.parentNode = minNode;
                    }

                    // *既にcloseリストに登録されている場合
                    if (closeList.Contains(nextNode) && nextNode.cost > cost)
                    {
                        nextNode.cost = cost;
                        nextNode.parentNode = minNode;
                        closeList.Remove(nextNode);
                        openList.Add(nextNode);
                    }
                }
            }

            // If the goal is unreachable, the open list drains and the goal comes back with
            // parentNode still null.
            return goalNode;
        }

		/// <summary>
		/// Shared with callers; Search changes cost and parentNode on these nodes in place.
		/// </summary>
		private Node[] m_nodes;
	}
}
