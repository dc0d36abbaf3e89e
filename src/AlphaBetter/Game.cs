using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// A game between two players
	/// </summary>
	public class Game
	{
		private Position position;
		private IPlayer firstPlayer;
		private IPlayer secondPlayer;

		/// <summary>
		/// Starts a game from a new position made by the generator
		/// </summary>
		/// <param name="generator">Position whose kind the game is played on</param>
		/// <param name="first">Player 1</param>
		/// <param name="second">Player 2</param>
		public Game(Position generator, IPlayer first, IPlayer second)
		{
			position = generator.Generate();
			firstPlayer = first;
			secondPlayer = second;
		}

		/// <summary>
		/// Current position
		/// </summary>
		public Position Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public IPlayer FirstPlayer
		{
			get
			{
				return firstPlayer;
			}
		}

		public IPlayer SecondPlayer
		{
			get
			{
				return secondPlayer;
			}
		}

		/// <summary>
		/// Player 1 or 2
		/// </summary>
		public IPlayer Player(int number)
		{
			if(number != 1 && number != 2)
				throw new ArgumentOutOfRangeException("number", number, "No such player.");
			return number == 1 ? firstPlayer : secondPlayer;
		}

		/// <summary>
		/// Player to move, 1 or 2
		/// </summary>
		public int CurrentPlayer
		{
			get
			{
				return position.CurrentPlayer;
			}
		}

		/// <summary>
		/// Lets the current player move
		/// </summary>
		/// <returns>True when the move was made</returns>
		public bool Move()
		{
			IPlayer player = Player(CurrentPlayer);
			Position next = player.Think(position);
			if(next == null)
				throw new InvalidMoveException(player);
			position = next;
			return true;
		}
	}
}
