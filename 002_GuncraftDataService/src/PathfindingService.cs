/*
 * Runs grid path searches for PathWalker agents on one background thread. Callers queue a request
 * with Enqueue, and Restart clears the queue and statistics, then starts a BackgroundWorker whose
 * DoWork loop calls ProcessRequest until cancelled. ProcessRequest takes the oldest request and
 * runs a best-first search over PathNode cells, asking the agent which cells it may enter. It then
 * hands the agent a path built by BuildPath and thinned by SimplifyPath, or calls UpdatePath when
 * the search runs out of nodes. syncLock guards the queue and the timing and size statistics read
 * by other threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

internal static partial class PathfindingService
{
	/// <summary>
	/// Replaced on each Restart. DoWork reads cancellation from its sender rather than this field,
	/// so nulling it does not stop a running loop.
	/// </summary>
	private static BackgroundWorker worker;

	/// <summary>
	/// Breaks score ties. Calls are made under a lock on this instance because Random is not
	/// thread-safe.
	/// </summary>
	private static readonly Random random = new Random();

	/// <summary>
	/// Pending searches in FIFO order, read and written only under syncLock.
	/// </summary>
	private static readonly List<PathfindingService.PathRequest> requests = new List<PathfindingService.PathRequest>();

	/// <summary>
	/// Guards requests and the statistics fields below.
	/// </summary>
	internal static object syncLock = new object();

	/// <summary>
	/// Sum of seconds over finished searches, whether or not a path was found; dividing by
	/// completedCount gives the mean.
	/// </summary>
	internal static float totalSeconds = 0f;

	internal static int completedCount = 0;

	/// <summary>
	/// Longest single search, in seconds.
	/// </summary>
	internal static float maxSeconds = 0f;

	/// <summary>
	/// Largest closed-set size reached by any search.
	/// </summary>
	internal static int peakOpen = 0;

	/// <summary>
	/// Largest open-set size reached by any search.
	/// </summary>
	internal static int peakQueue = 0;

	internal static void Restart()
	{
		// CancelAsync only raises CancellationPending. The old thread leaves its loop after its
		// current ProcessRequest returns, so it can briefly run alongside the new worker.
		bool flag = PathfindingService.worker != null;
		if (flag)
		{
			PathfindingService.worker.CancelAsync();
			PathfindingService.worker = null;
		}
		object obj = PathfindingService.syncLock;
		bool flag2 = false;
		try
		{
			Monitor.Enter(obj, ref flag2);
			// Clearing under the lock means Enqueue and the stats updates see either the old state
			// or the cleared one, never a mix.
			PathfindingService.requests.Clear();
			PathfindingService.totalSeconds = 0f;
			PathfindingService.completedCount = 0;
			PathfindingService.maxSeconds = 0f;
			PathfindingService.peakOpen = 0;
			PathfindingService.peakQueue = 0;
		}
		finally
		{
			if (flag2)
			{
				Monitor.Exit(obj);
			}
		}
		PathfindingService.worker = new BackgroundWorker();
		// Without this, CancelAsync on the next Restart would throw InvalidOperationException.
		PathfindingService.worker.WorkerSupportsCancellation = true;
		PathfindingService.worker.DoWork += new DoWorkEventHandler(PathfindingService.DoWork);
		PathfindingService.worker.RunWorkerAsync();
	}

	private static void DoWork(object sender, DoWorkEventArgs e)
	{
		BackgroundWorker backgroundWorker = sender as BackgroundWorker;
		Thread.CurrentThread.Name = ResourceStrings.ResolveString(474061751);
		// These collections are allocated once per worker and cleared after each request, so every
		// search starts empty without reallocating.
		List<GridPoint> list = new List<GridPoint>();
		Dictionary<GridPoint, PathfindingService.PathNode> dictionary = new Dictionary<GridPoint, PathfindingService.PathNode>();
		Dictionary<GridPoint, PathfindingService.PathNode> dictionary2 = new Dictionary<GridPoint, PathfindingService.PathNode>();
		while (true)
		{
			bool cancellationPending = backgroundWorker.CancellationPending;
			if (cancellationPending)
			{
				break;
			}
			PathfindingService.ProcessRequest(list, dictionary, dictionary2);
			list.Clear();
			dictionary.Clear();
			dictionary2.Clear();
		}
		// Reports the run as cancelled to any completion handler.
		e.Cancel = true;
	}

	/// <summary>
	/// At most one pending request is kept per agent. A second call overwrites the existing entry
	/// in place: it keeps its queue position but takes a fresh origin and the new target. Example:
	/// the queue [A, B] followed by Enqueue(A, t2) gives [A(t2), B], not [B, A].
	/// </summary>
	internal static void Enqueue(PathWalker agent, GridPoint target)
	{
		object obj = PathfindingService.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			int i = 0;
			while (i < PathfindingService.requests.Count)
			{
				bool flag2 = PathfindingService.requests[i].Agent == agent;
				if (flag2)
				{
					List<PathfindingService.PathRequest> list = PathfindingService.requests;
					int index = i;
					PathfindingService.PathRequest request = default(PathfindingService.PathRequest);
					// The origin is snapshotted now, so the search starts where the agent was when
					// it was queued, not when it is dequeued.
					request.Origin = new GridPoint(agent.Position);
					request.Target = target;
					request.Agent = agent;
					list[index] = request;
					return;
				}
				i++;
			}
			List<PathfindingService.PathRequest> list2 = PathfindingService.requests;
			PathfindingService.PathRequest request2 = default(PathfindingService.PathRequest);
			request2.Origin = new GridPoint(agent.Position);
			request2.Target = target;
			request2.Agent = agent;
			list2.Add(request2);
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// Handles at most one request per call, using the empty collections supplied by the caller. It
	/// ends either at a node matching the target's X and Z that the agent calls passable, which
	/// leads to SetPath, or when the open set empties, which leads to UpdatePath. Both outcomes add
	/// their elapsed time to the statistics.
	/// </summary>
	internal static void ProcessRequest(List<GridPoint> points, Dictionary<GridPoint, PathfindingService.PathNode> open, Dictionary<GridPoint, PathfindingService.PathNode> closed)
	{
		PathfindingService.PathRequest? request = null;
		object obj = PathfindingService.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = PathfindingService.requests.Count > 0;
			if (flag2)
			{
				request = PathfindingService.requests[0];
				PathfindingService.requests.RemoveAt(0);
				// The origin is seeded in the same locked section as the dequeue. It has no
				// parent, so its Cost is 0.
				open.Add(request.Value.Origin, new PathfindingService.PathNode(request.Value.Origin, 0, 0, 0, request.Value.Target, null));
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
		bool flag3 = !request.HasValue;
		if (flag3)
		{
			// Back-off so the worker loop does not spin while the queue is empty.
			Thread.Sleep(16);
			return;
		}
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		List<PathfindingService.PathNode> list = new List<PathfindingService.PathNode>();
		while (true)
		{
			// Every reachable cell was expanded without a goal match, so the agent gets UpdatePath
			// instead of a path.
			bool flag4 = open.Count == 0;
			if (flag4)
			{
				request.Value.Agent.UpdatePath();
				stopwatch.Stop();
				lock (PathfindingService.syncLock)
				{
					PathfindingService.totalSeconds += (float)stopwatch.Elapsed.TotalSeconds;
					PathfindingService.completedCount++;
					bool flag5 = stopwatch.Elapsed.TotalSeconds > (double)PathfindingService.maxSeconds;
					if (flag5)
					{
						PathfindingService.maxSeconds = (float)stopwatch.Elapsed.TotalSeconds;
					}
				}
				return;
			}
			// Scans the whole open set and keeps every node whose Score exactly equals the current
			// minimum. Example: scores 5.3, 4.1, 4.1 and 6.0 leave both 4.1 nodes.
			foreach (PathfindingService.PathNode current in open.Values)
			{
				bool flag6 = list.Count == 0 || current.Score == list[0].Score;
				if (flag6)
				{
					list.Add(current);
				}
				else
				{
					bool flag7 = current.Score < list[0].Score;
					if (flag7)
					{
						list.Clear();
						list.Add(current);
					}
				}
			}
			int pick;
			lock (PathfindingService.random)
			{
				pick = PathfindingService.random.Next(list.Count);
			}
			PathfindingService.PathNode node = list[pick];
			open.Remove(node.Position);
			list.Clear();
			// Only X and Z are compared, so any Y in the target column qualifies if IsPassable
			// accepts the node.
			bool flag8 = node.Position.X == request.Value.Target.X && node.Position.Z == request.Value.Target.Z && request.Value.Agent.IsPassable(node);
			if (flag8)
			{
				// The path is passed together with the ChangeCount of the chunk holding the
				// origin.
				request.Value.Agent.SetPath(PathfindingService.BuildPath(node), WorldManager.GetChunkAt(request.Value.Origin.ToVector3()).ChangeCount);
				stopwatch.Stop();
				lock (PathfindingService.syncLock)
				{
					PathfindingService.totalSeconds += (float)stopwatch.Elapsed.TotalSeconds;
					PathfindingService.completedCount++;
					bool flag9 = stopwatch.Elapsed.TotalSeconds > (double)PathfindingService.maxSeconds;
					if (flag9)
					{
						PathfindingService.maxSeconds = (float)stopwatch.Elapsed.TotalSeconds;
					}
				}
				return;
			}
			// There are eighteen candidates. On the layers below and above, these are the four
			// side cells plus the cell straight down or up; on the same layer, all eight
			// neighbours. No move changes all three axes at once.
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, -1, -1, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, -1, -1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, -1, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, -1, 1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 1, -1, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, -1, 0, -1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, -1, 0, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, -1, 0, 1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, 0, -1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, 0, 1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 1, 0, -1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 1, 0, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 1, 0, 1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, -1, 1, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, 1, -1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, 1, 0, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 0, 1, 1, request.Value.Target, node), request, closed, open);
			PathfindingService.TryAddNeighbor(new PathfindingService.PathNode(node.Position, 1, 1, 0, request.Value.Target, node), request, closed, open);
			// A node is closed only after its neighbours are tried. TryAddNeighbor can later drop
			// it from closed if a cheaper route to that cell appears.
			closed.Add(node.Position, node);
			lock (PathfindingService.syncLock)
			{
				bool flag10 = closed.Count > PathfindingService.peakOpen;
				if (flag10)
				{
					PathfindingService.peakOpen = closed.Count;
				}
				bool flag11 = open.Count > PathfindingService.peakQueue;
				if (flag11)
				{
					PathfindingService.peakQueue = open.Count;
				}
			}
		}
	}

	/// <summary>
	/// Drops the candidate if the agent's CanSee fails or IsBlocked holds. A closed entry scoring
	/// at or below the candidate wins; otherwise that entry is removed and the cell reopened. An
	/// open entry is replaced only by a strictly lower Score. Example: open holds 7.2 for a cell; a
	/// 6.8 candidate replaces it, while another 7.2 is ignored.
	/// </summary>
	private static void TryAddNeighbor(PathfindingService.PathNode node, PathfindingService.PathRequest? request, Dictionary<GridPoint, PathfindingService.PathNode> closed, Dictionary<GridPoint, PathfindingService.PathNode> open)
	{
		bool flag = !request.Value.Agent.CanSee(node);
		if (flag)
		{
			return;
		}
		bool flag2 = request.Value.Agent.IsBlocked(node, request.Value.Target);
		if (flag2)
		{
			return;
		}
		bool flag3 = closed.ContainsKey(node.Position);
		if (flag3)
		{
			bool flag4 = closed[node.Position].Score <= node.Score;
			if (flag4)
			{
				return;
			}
			closed.Remove(node.Position);
		}
		bool flag5 = open.ContainsKey(node.Position);
		if (flag5)
		{
			bool flag6 = open[node.Position].Score > node.Score;
			if (flag6)
			{
				open[node.Position] = node;
			}
		}
		else
		{
			open.Add(node.Position, node);
		}
	}

	/// <summary>
	/// Follows Parent links, so the list runs goal first and origin last, with each step carrying
	/// its node's Move.
	/// </summary>
	private static List<PathfindingService.PathStep> BuildPath(PathfindingService.PathNode node)
	{
		List<PathfindingService.PathStep> list = new List<PathfindingService.PathStep>();
		while (node != null)
		{
			PathfindingService.PathStep step = default(PathfindingService.PathStep);
			step.Position = node.Position;
			step.Move = node.Move;
			list.Add(step);
			node = node.Parent;
		}
		PathfindingService.SimplifyPath(list);
		return list;
	}

	/// <summary>
	/// Removes the middle of three consecutive steps that share a Move and pass CanMerge. i is not
	/// advanced after a removal, so a straight run keeps collapsing. Example: five Walk steps in a
	/// line over solid floor shrink to the two end steps. End steps are never removed, and lists
	/// shorter than three are unchanged.
	/// </summary>
	private static void SimplifyPath(List<PathfindingService.PathStep> steps)
	{
		int i = 0;
		while (i + 2 < steps.Count)
		{
			// XYZ_Walk and XYZ_Flat share Walk's value, so all three compare equal here.
			bool flag = steps[i].Move != steps[i + 1].Move || steps[i].Move != steps[i + 2].Move;
			if (flag)
			{
				i++;
			}
			else
			{
				GridPoint first = steps[i].Position;
				GridPoint second = steps[i + 1].Position;
				GridPoint third = steps[i + 2].Position;
				bool flag2 = PathfindingService.CanMerge(first, second, third, steps[i].Move);
				if (flag2)
				{
					steps.RemoveAt(i + 1);
				}
				else
				{
					i++;
				}
			}
		}
	}

	/// <summary>
	/// Walks every cell of the axis-aligned box spanning the three points. Any cell whose tile has
	/// ShowGrid set rejects the merge. For Walk, so does any cell whose block below lacks ShowGrid.
	/// Example: (2,5,3), (3,5,3) and (4,5,3) check x 2 to 4 at y 5, z 3, plus y 4 beneath.
	/// </summary>
	private static bool CanMerge(GridPoint first, GridPoint second, GridPoint third, PathfindingService.PathNode.PathMoveKind move)
	{
		GridPoint left = new GridPoint(Math.Min(first.X, Math.Min(second.X, third.X)), Math.Min(first.Y, Math.Min(second.Y, third.Y)), Math.Min(first.Z, Math.Min(second.Z, third.Z)));
		GridPoint right = new GridPoint(Math.Max(first.X, Math.Max(second.X, third.X)), Math.Max(first.Y, Math.Max(second.Y, third.Y)), Math.Max(first.Z, Math.Max(second.Z, third.Z)));
		for (uint num = left.X; num <= right.X; num++)
		{
			for (uint num2 = left.Z; num2 <= right.Z; num2++)
			{
				for (uint num3 = left.Y; num3 <= right.Y; num3++)
				{
					bool flag = TileTable.Tiles[(byte)WorldManager.GetBlock(num, num3, num2).Type].ShowGrid;
					if (flag)
					{
						return false;
					}
					bool flag2 = move == PathfindingService.PathNode.PathMoveKind.Walk && !TileTable.Tiles[(byte)WorldManager.GetBlock(num, num3 - 1U, num2).Type].ShowGrid;
					if (flag2)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	internal sealed partial class PathNode
	{
		/// <summary>How an agent gets from the parent node to this one.</summary>
		internal enum PathMoveKind
		{
			Walk,
			XYZ_Up,
			XYZ_Down,
			XYZ_Fall,
			XYZ_Ladder_XNeg,
			XYZ_Ladder_XPos,
			XYZ_Ladder_ZNeg,
			XYZ_Ladder_ZPos,
			XYZ_Walk = Walk,
			XYZ_Flat = Walk
		}

		/// <summary>Sides of the node that offer a hold (a solid block beside it) and whether the node steps back down.</summary>
		[Flags]
		internal enum PathTraversalInfo
		{
			None = 0,
			XYZ_StepBack = 1,
			XYZ_XNeg = 2,
			XYZ_XPos = 4,
			XYZ_ZNeg = 8,
			XYZ_ZPos = 16
		}

		/// <summary>
		/// Absolute cell, also used as the key in the open and closed sets.
		/// </summary>
		internal readonly GridPoint Position;

		/// <summary>
		/// Accumulated step cost from the search origin.
		/// </summary>
		internal readonly float Cost;

		/// <summary>
		/// Lower scores are expanded first.
		/// </summary>
		internal readonly float Score;

		/// <summary>
		/// Null only for the search origin, which is where BuildPath stops.
		/// </summary>
		internal readonly PathfindingService.PathNode Parent;

		/// <summary>
		/// Set to Walk by the constructor; SimplifyPath groups steps by this value.
		/// </summary>
		internal PathfindingService.PathNode.PathMoveKind Move;

		/// <summary>
		/// Together with chunk and blockIndex, this caches the lookup done by EnsureResolved.
		/// </summary>
		private bool resolved;

		private Chunk chunk;

		private long blockIndex;

		internal PathfindingService.PathNode.PathTraversalInfo Extra;

		/// <summary>
		/// Offsets are added in 64-bit and cast back to uint, so a -1 step from 0 wraps to
		/// uint.MaxValue. Example: origin (0,0,0) with target (3,0,4) gives estimate 3 × 1.4142135
		/// + 4 − 3 ≈ 5.243 and Score ≈ 5.295.
		/// </summary>
		internal PathNode(GridPoint origin, int dx, int dy, int dz, GridPoint target, PathfindingService.PathNode parent)
		{
			this.Position = new GridPoint((uint)((long)origin.X + dx), (uint)((long)origin.Y + dy), (uint)((long)origin.Z + dz));
			this.Parent = parent;
			// ComputeCost reads Parent and Position, so both must be assigned first.
			this.Cost = this.ComputeCost();
			this.Move = PathfindingService.PathNode.PathMoveKind.Walk;
			// The 1.01 factor makes the estimate count slightly more than cost. Of two nodes with
			// equal Cost plus estimate, the one nearer the target therefore scores lower.
			this.Score = this.Cost + this.EstimateDistance(target) * 1.01f;
		}

		/// <summary>
		/// Adds to the parent's cost based on how many axes changed: three add √3, two add √2,
		/// otherwise 1 is added. Example: going from (4,5,4) to (5,6,4) changes X and Y, adding
		/// 1.4142135.
		/// </summary>
		private float ComputeCost()
		{
			bool flag = this.Parent == null;
			if (flag)
			{
				return 0f;
			}
			bool flag2 = this.Position.X != this.Parent.Position.X && this.Position.Y != this.Parent.Position.Y && this.Position.Z != this.Parent.Position.Z;
			if (flag2)
			{
				return this.Parent.Cost + 1.7320508f;
			}
			bool flag3 = (this.Position.X != this.Parent.Position.X && this.Position.Y != this.Parent.Position.Y) || (this.Position.X != this.Parent.Position.X && this.Position.Z != this.Parent.Position.Z) || (this.Position.Y != this.Parent.Position.Y && this.Position.Z != this.Parent.Position.Z);
			float result;
			if (flag3)
			{
				result = this.Parent.Cost + 1.4142135f;
			}
			else
			{
				result = this.Parent.Cost + 1f;
			}
			return result;
		}

		/// <summary>
		/// Octile distance on the X-Z plane, ignoring Y: diagonal steps cover the shorter axis at
		/// √2 each and straight steps cover the rest. The uint subtraction wraps, and the int cast
		/// restores the signed difference; for example, X 2 against 5 gives −3, so the absolute
		/// value is 3.
		/// </summary>
		private float EstimateDistance(GridPoint target)
		{
			int val = Math.Abs((int)(this.Position.X - target.X));
			int val2 = Math.Abs((int)(this.Position.Z - target.Z));
			return (float)Math.Min(val, val2) * 1.4142135f + (float)Math.Max(val, val2) - (float)Math.Min(val, val2);
		}

		/// <summary>
		/// Returns false when no chunk is found for this cell.
		/// </summary>
		public bool IsWalkable()
		{
			this.EnsureResolved();
			return this.chunk != null && TileTable.Tiles[(byte)this.chunk.GetBlockByIndex(this.blockIndex, false).Type].ShowGrid;
		}

		/// <summary>
		/// blockIndex + 1 is the next block along Y, the unit-stride term of the index. Returns
		/// false with no chunk, or when the index sits on the last Y layer.
		/// </summary>
		public bool CanStepForward()
		{
			this.EnsureResolved();
			bool flag = this.chunk == null || this.blockIndex % Chunk.ChunkSize.Y == Chunk.ChunkSize.Y - 1;
			if (flag)
			{
				return false;
			}
			return TileTable.Tiles[(byte)this.chunk.GetBlockByIndex(this.blockIndex + 1L, false).Type].ShowGrid;
		}

		/// <summary>
		/// Reads blockIndex − 1, one block down. Returns false with no chunk or at Y layer 0.
		/// </summary>
		public bool CanStepBack()
		{
			this.EnsureResolved();
			bool flag = this.chunk == null || this.blockIndex % Chunk.ChunkSize.Y == 0L;
			if (flag)
			{
				return false;
			}
			return TileTable.Tiles[(byte)this.chunk.GetBlockByIndex(this.blockIndex - 1L, false).Type].ShowGrid;
		}

		/// <summary>
		/// Runs once per node and later calls reuse the result. Each axis is taken modulo
		/// ChunkSize, so the index is local to the chunk.
		/// </summary>
		private void EnsureResolved()
		{
			bool flag = !this.resolved;
			if (flag)
			{
				this.chunk = WorldManager.GetChunkAtPosition(this.Position);
				this.blockIndex = this.Position.X % Chunk.ChunkSize.X * Chunk.XStride + this.Position.Z % Chunk.ChunkSize.Z * Chunk.ChunkSize.Y + this.Position.Y % Chunk.ChunkSize.Y;
				this.resolved = true;
			}
		}
	}

	/// <summary>
	/// Move is how the agent reaches this cell from its parent cell, which is the following entry
	/// in BuildPath's list.
	/// </summary>
	internal struct PathStep
	{
		internal GridPoint Position;

		internal PathfindingService.PathNode.PathMoveKind Move;
	}

	/// <summary>
	/// A queued search, with Origin taken from the agent's cell when it was queued.
	/// </summary>
	internal struct PathRequest
	{
		internal GridPoint Origin;

		internal GridPoint Target;

		internal PathWalker Agent;
	}
}
