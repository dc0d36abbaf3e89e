using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// A position of a two player game, players being 1 and 2.
	/// </summary>
	public abstract class Position : ICloneable
	{
		/// <summary>
		/// The other player
		/// </summary>
		/// <param name="player">Player 1 or 2</param>
		/// <returns>Player 2 or 1</returns>
		public static int NextTo(int player)
		{
			return 3 - player;
		}

		/// <summary>
		/// Player to move, 1 or 2
		/// </summary>
		public abstract int CurrentPlayer
		{
			get;
		}

		/// <summary>
		/// Makes a move of the current player
		/// </summary>
		/// <param name="move">Move</param>
		/// <returns>The next position, or null when the move is not allowed</returns>
		public abstract Position MakeMove(int move);

		/// <summary>
		/// Moves the current player may make
		/// </summary>
		public abstract int[] Moves();

		/// <summary>
		/// Winner of the position
		/// </summary>
		/// <returns>0 while the game goes on, else the winning player 1 or 2</returns>
		public abstract int Victory();

		/// <summary>
		/// How good the position is for a player, the greater the better
		/// </summary>
		/// <param name="player">Player 1 or 2</param>
		public abstract int Evaluate(int player);

		/// <summary>
		/// Makes a new starting position of the same kind, as a generator of new games does
		/// </summary>
		public abstract Position Generate();

		public abstract object Clone();
	}
}
