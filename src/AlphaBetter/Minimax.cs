using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// The computer: an alpha-beta search of a set depth
	/// </summary>
	public class Minimax : IPlayer
	{
		const int Won = 1000000;

		private int depth;

		public Minimax(int depth)
		{
			this.depth = depth;
		}

		/// <summary>
		/// Plies searched
		/// </summary>
		public int Depth
		{
			get
			{
				return depth;
			}
		}

		/// <summary>
		/// Value of a position for its current player, searched to the given depth
		/// </summary>
		private int Search(Position pos, int depth, int alpha, int beta)
		{
			int victory = pos.Victory();
			// A sooner win is worth more, and a later loss less.
			if(victory != 0)
				return victory == pos.CurrentPlayer ? Won + depth : -Won - depth;
			if(depth == 0)
				return pos.Evaluate(pos.CurrentPlayer);
			foreach(int move in pos.Moves())
			{
				int value = -Search(pos.MakeMove(move), depth - 1, -beta, -alpha);
				if(value > alpha)
					alpha = value;
				if(alpha >= beta)
					break;
			}
			return alpha;
		}

		#region IPlayer Members

		public Position Think(Position pos)
		{
			Position best = null;
			int alpha = -Won - depth - 1;
			foreach(int move in pos.Moves())
			{
				Position next = pos.MakeMove(move);
				int value = -Search(next, depth - 1, -Won - depth - 1, -alpha);
				if(best == null || value > alpha)
				{
					alpha = value;
					best = next;
				}
			}
			return best;
		}

		#endregion

		public override string ToString()
		{
			return "Computer";
		}
	}
}
