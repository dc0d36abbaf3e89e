using System;
using System.Drawing;

namespace CalvaVan.AlphaBetter.ColorExpansion
{
	/// <summary>
	/// A board of Color Expansion. Player 1 owns the area of its colour connected to the
	/// bottom-left cell, player 2 the area connected to the top-right cell. A move is a colour
	/// that neither player holds: the mover's area takes it and so joins the cells of that colour
	/// beside it.
	/// </summary>
	public class ColorBoard : Position
	{
		private static Random random = new Random();

		private int[,] board;
		private int colors;
		private int currentPlayer;

		/// <summary>
		/// A board of the given cells
		/// </summary>
		/// <param name="board">Colour of each cell, board[x, y]</param>
		/// <param name="colors">Number of colours</param>
		/// <param name="currentPlayer">Player to move</param>
		public ColorBoard(int[,] board, int colors, int currentPlayer)
		{
			this.board = board;
			this.colors = colors;
			this.currentPlayer = currentPlayer;
		}

		/// <summary>
		/// A random board, its two corners of different colours
		/// </summary>
		public ColorBoard(Size size, int colors, int currentPlayer)
			: this(new int[size.Width, size.Height], colors, currentPlayer)
		{
			lock(random)
			{
				for(int x = 0; x < size.Width; x++)
					for(int y = 0; y < size.Height; y++)
						board[x, y] = random.Next(colors);
				while(board[size.Width - 1, 0] == board[0, size.Height - 1])
					board[size.Width - 1, 0] = random.Next(colors);
			}
		}

		#region Board

		public Size Size
		{
			get
			{
				return new Size(board.GetLength(0), board.GetLength(1));
			}
		}

		public int Colors
		{
			get
			{
				return colors;
			}
		}

		public int GetBoardAt(int x, int y)
		{
			return board[x, y];
		}

		/// <summary>
		/// Home cell of a player: bottom-left for 1, top-right for 2
		/// </summary>
		private Point Corner(int player)
		{
			return player == 1 ? new Point(0, board.GetLength(1) - 1) : new Point(board.GetLength(0) - 1, 0);
		}

		/// <summary>
		/// Colour the player holds
		/// </summary>
		public int GetColor(int player)
		{
			Point corner = Corner(player);
			return board[corner.X, corner.Y];
		}

		/// <summary>
		/// Cells of the player's area
		/// </summary>
		private bool[,] Area(int player)
		{
			int width = board.GetLength(0), height = board.GetLength(1);
			bool[,] area = new bool[width, height];
			int color = GetColor(player);
			Point[] stack = new Point[width * height];
			int count = 0;
			stack[count++] = Corner(player);
			area[stack[0].X, stack[0].Y] = true;
			while(count > 0)
			{
				Point p = stack[--count];
				Point[] neighbours = { new Point(p.X - 1, p.Y), new Point(p.X + 1, p.Y),
										 new Point(p.X, p.Y - 1), new Point(p.X, p.Y + 1) };
				foreach(Point n in neighbours)
					if(n.X >= 0 && n.Y >= 0 && n.X < width && n.Y < height
						&& !area[n.X, n.Y] && board[n.X, n.Y] == color)
					{
						area[n.X, n.Y] = true;
						stack[count++] = n;
					}
			}
			return area;
		}

		/// <summary>
		/// Size of the player's area
		/// </summary>
		public int GetCellCount(int player)
		{
			int count = 0;
			foreach(bool cell in Area(player))
				if(cell) count++;
			return count;
		}

		#endregion

		#region Position Members

		public override int CurrentPlayer
		{
			get
			{
				return currentPlayer;
			}
		}

		public override Position MakeMove(int move)
		{
			if(move < 0 || move >= colors || move == GetColor(1) || move == GetColor(2))
				return null;
			bool[,] area = Area(currentPlayer);
			int[,] next = (int[,])board.Clone();
			for(int x = 0; x < next.GetLength(0); x++)
				for(int y = 0; y < next.GetLength(1); y++)
					if(area[x, y]) next[x, y] = move;
			return new ColorBoard(next, colors, NextTo(currentPlayer));
		}

		public override int[] Moves()
		{
			int[] moves = new int[colors - 2];
			int count = 0;
			for(int color = 0; color < colors; color++)
				if(color != GetColor(1) && color != GetColor(2))
					moves[count++] = color;
			return moves;
		}

		/// <summary>
		/// The game ends once a side holds more than half of the cells, or no cell is left
		/// outside both areas; the side with more cells wins, equal counts going to player 2.
		/// </summary>
		public override int Victory()
		{
			int cells = board.Length, count1 = GetCellCount(1), count2 = GetCellCount(2);
			if(count1 * 2 <= cells && count2 * 2 <= cells && count1 + count2 < cells)
				return 0;
			return count1 > count2 ? 1 : 2;
		}

		public override int Evaluate(int player)
		{
			return GetCellCount(player) - GetCellCount(NextTo(player));
		}

		public override Position Generate()
		{
			return new ColorBoard(Size, colors, currentPlayer);
		}

		public override object Clone()
		{
			return new ColorBoard((int[,])board.Clone(), colors, currentPlayer);
		}

		#endregion
	}
}
