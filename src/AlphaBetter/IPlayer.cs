using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// A side of a game: given the position it is to move in, answers the position after its move.
	/// </summary>
	public interface IPlayer
	{
		/// <summary>
		/// Chooses a move
		/// </summary>
		/// <param name="pos">Position the player is to move in</param>
		/// <returns>Position after the move, or null when no move was made</returns>
		Position Think(Position pos);
	}
}
