/*
 * Checks the colour-expansion rules through small boards. Each test builds a ColorBoard from rows
 * or a size, then checks moves, victory, random generation, the Minimax choice at several depths
 * and how Game.Move hands positions to players.
 */
using System;
using System.Drawing;
using Xunit;
using CalvaVan.AlphaBetter;
using CalvaVan.AlphaBetter.ColorExpansion;

namespace CalvaVan.AlphaBetter.ColorExpansion.Tests
{
	/// <summary>
	/// The board rules, the search and Game.Move
	/// </summary>
	public class RulesTests
	{
		/// <summary>
		/// A board written as rows, the top row first
		/// </summary>
		private static ColorBoard Board(int colors, int currentPlayer, params int[][] rows)
		{
			// The array is indexed [x, y], so the width is the first row's length and the height
			// is the row count; the rows should be equally long.
			int[,] board = new int[rows[0].Length, rows.Length];
			for(int y = 0; y < rows.Length; y++)
				for(int x = 0; x < rows[y].Length; x++)
					board[x, y] = rows[y][x];
			return new ColorBoard(board, colors, currentPlayer);
		}

		[Fact]
		public void AMoveRecoloursTheMoversAreaAndJoinsThatColour()
		{
			ColorBoard board = Board(4, 1,
				new int[] { 2, 2, 1 },
				new int[] { 2, 3, 1 },
				new int[] { 0, 2, 3 });
			// The asserts expect player 1 to hold the bottom-left colour (0) and player 2 the
			// top-right colour (1).
			Assert.Equal(0, board.GetColor(1));
			Assert.Equal(1, board.GetColor(2));

			ColorBoard next = (ColorBoard)board.MakeMove(2);
			Assert.Equal(2, next.GetColor(1));
			// Player 1's cell turns 2 and joins the connected 2s at (1,2), (0,1), (0,0) and (1,0),
			// giving 5 cells; player 2 keeps the two 1s in the right column.
			Assert.Equal(5, next.GetCellCount(1));
			Assert.Equal(2, next.GetCellCount(2));
			Assert.Equal(2, next.CurrentPlayer);
			// MakeMove leaves the original board unchanged and returns a new one.
			Assert.Equal(0, board.GetColor(1));
			// Player 2 may not pick its own 1 or the opponent's 2, which leaves 0 and 3.
			Assert.Equal(new int[] { 0, 3 }, next.Moves());
		}

		[Fact]
		public void ColoursThatAPlayerHoldsOrThatAreNotOnThePaletteAreRefused()
		{
			ColorBoard board = Board(3, 2,
				new int[] { 0, 1 },
				new int[] { 2, 0 });
			// Player 2 holds 1 and player 1 holds 2; -1 and 3 fall outside a palette of 3 colours.
			Assert.Null(board.MakeMove(1));
			Assert.Null(board.MakeMove(2));
			Assert.Null(board.MakeMove(-1));
			Assert.Null(board.MakeMove(3));
			Assert.NotNull(board.MakeMove(0));
		}

		[Fact]
		public void TheGameEndsPastHalfTheCellsOrWhenNoCellIsLeftAndEqualCountsGoToPlayerTwo()
		{
			// Each player holds 1 of the 4 cells, so there is no winner (0).
			Assert.Equal(0, Board(4, 1,
				new int[] { 3, 1 },
				new int[] { 0, 2 }).Victory());
			// Player 1's 0 connects to three cells, which is more than half of 4.
			Assert.Equal(1, Board(4, 1,
				new int[] { 0, 1 },
				new int[] { 0, 0 }).Victory());
			// Each player holds 3 cells and none are left, so the tie goes to player 2.
			Assert.Equal(2, Board(4, 1,
				new int[] { 1, 1, 1 },
				new int[] { 0, 0, 0 }).Victory());
		}

		[Fact]
		public void ARandomBoardGivesTheCornersDifferentColours()
		{
			ColorBoard generator = new ColorBoard(new Size(2, 2), 3, 1);
			for(int i = 0; i < 50; i++)
			{
				ColorBoard board = (ColorBoard)generator.Generate();
				Assert.NotEqual(board.GetColor(1), board.GetColor(2));
				Assert.InRange(board.GetBoardAt(0, 0), 0, 2);
				Assert.InRange(board.GetBoardAt(1, 1), 0, 2);
			}
		}

		[Fact]
		public void TheComputerWinsWhenItCanAndLooksPastTheGreatestGain()
		{
			// Colour 6 gains most for the left player, but then the right player takes 2 and
			// holds 11 of the 20 cells; taking 2 first leaves it no win.
			int[][] rows = {
				new int[] { 1, 1, 1, 1, 1 },
				new int[] { 2, 1, 1, 1, 1 },
				new int[] { 2, 3, 4, 5, 7 },
				new int[] { 0, 6, 6, 6, 6 } };
			Assert.Equal(6, ((ColorBoard)new Minimax(1).Think(Board(8, 1, rows))).GetColor(1));
			Assert.Equal(2, ((ColorBoard)new Minimax(2).Think(Board(8, 1, rows))).GetColor(1));
			// At depth 3, the position returned for player 2 is already a win for player 2.
			Assert.Equal(2, new Minimax(3).Think(Board(8, 2, rows)).Victory());
		}

		[Fact]
		public void GameMoveHandsTheCurrentPositionAndRaisesWhenNoMoveComes()
		{
			ColorBoard start = new ColorBoard(new Size(3, 3), 4, 1);
			Position asked = null;
			DelegatePlayer first = new DelegatePlayer(delegate(Position pos) { asked = pos; return pos.MakeMove(pos.Moves()[0]); }, "First");
			DelegatePlayer second = new DelegatePlayer(delegate(Position pos) { return null; }, "Second");
			Game game = new Game(start, first, second);
			game.Position = start;

			Assert.True(game.Move());
			Assert.Same(start, asked);
			Assert.Equal(2, game.CurrentPlayer);
			Position reached = game.Position;
			// The second player returns null, so Move throws and the position it reached stays as
			// it was.
			InvalidMoveException exc = Assert.Throws<InvalidMoveException>(() => game.Move());
			Assert.Same(second, exc.Player);
			Assert.Same(reached, game.Position);
		}
	}
}
