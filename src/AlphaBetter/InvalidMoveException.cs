using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// Raised when a player answers no move
	/// </summary>
	public class InvalidMoveException : Exception
	{
		private IPlayer player;

		public InvalidMoveException(IPlayer player)
			: base("No move was made by " + player + ".")
		{
			this.player = player;
		}

		/// <summary>
		/// The player that failed
		/// </summary>
		public IPlayer Player
		{
			get
			{
				return player;
			}
		}
	}
}
