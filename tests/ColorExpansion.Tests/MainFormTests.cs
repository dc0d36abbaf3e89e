/*
 * Drives the main window through xUnit tests on a real display. Each test goes through Run, which
 * seeds the stored preferences in the current user's registry, opens MainForm on an STA thread of
 * its own, runs the test body there and closes the form. Tests keep in step with the game's play
 * thread through WaitForUser, which pumps window messages until that thread is suspended on a
 * DelegatePlayer's turn. Input is simulated by invoking protected handlers through reflection, and
 * modal dialogs are answered by a timer. Parallel runs are off because every test shares one
 * registry key and one display.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using CalvaVan.AlphaBetter;
using CalvaVan.AlphaBetter.ColorExpansion;
using CalvaVan.AlphaBetter.ColorExpansion.UI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalvaVan.AlphaBetter.ColorExpansion.Tests
{
	/// <summary>
	/// The jobs of the main window, run on a display as a user would run them
	/// </summary>
	public class MainFormTests
	{
		const string PreferencesKey = @"Software\CalvaVan Soft\AlphaBetter\Color Expansion";

		#region Helpers

		private static void WaitFor(Func<bool> condition)
		{
			// Polls every 20 ms for up to 20 seconds; the Assert fails the test once the deadline
			// passes.
			DateTime end = DateTime.Now.AddSeconds(20);
			while(!condition())
			{
				Assert.True(DateTime.Now < end, "Timed out.");
				// Pumping messages between checks lets the form paint and take work handed over by
				// the play thread while the test waits.
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Waits until the user is asked for a move
		/// </summary>
		private static ColorBoard WaitForUser(MainForm form)
		{
			FieldInfo play = typeof(MainForm).GetField("play", BindingFlags.NonPublic | BindingFlags.Instance);
			// The user's turn is recognised when the private play thread exists, is suspended, and
			// the player to move is a DelegatePlayer rather than a Minimax.
			WaitFor(() => play.GetValue(form) != null && ((Thread)play.GetValue(form)).ThreadState == ThreadState.Suspended
				&& form.game.Player(form.game.CurrentPlayer) is DelegatePlayer);
			return (ColorBoard)form.game.Position;
		}

		private static Control Find(Control parent, string name)
		{
			// Searches all descendants and takes the first match; indexing the empty result throws
			// when no control has that name.
			return parent.Controls.Find(name, true)[0];
		}

		private static void MouseUp(Control control, int x, int y)
		{
			// OnMouseUp is protected, so it is invoked through reflection to fire MouseUp handlers
			// with a single left click at the given client coordinates, without moving the real
			// cursor.
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		/// <summary>
		/// Clicks the centre of the cell that shows on screen at the given column and row
		/// </summary>
		private static void ClickCell(MainForm form, int column, int row)
		{
			Control board = Find(form, "pictureBoxBoard");
			Size size = ((ColorBoard)form.game.Position).Size;
			Rectangle area = board.DisplayRectangle;
			// Centre of the cell in pixels: on a 15-wide board drawn 300 pixels across, column 2
			// gives 300*5/30 = 50, which is halfway through the 40 to 60 span.
			MouseUp(board, area.Width * (2 * column + 1) / (2 * size.Width), area.Height * (2 * row + 1) / (2 * size.Height));
		}

		/// <summary>
		/// Runs a menu item whose dialog the given action answers while it is open
		/// </summary>
		private static void RunDialog(MenuItem item, Action<Form> answer)
		{
			// A Windows Forms timer ticks on this thread's message loop, which the modal dialog
			// keeps running while PerformClick blocks, so a tick can find and answer the dialog.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach(Form form in Application.OpenForms)
					if(form.Modal)
					{
						// Stopped before answering so that no later tick answers this dialog or a
						// following one a second time.
						timer.Stop();
						answer(form);
						return;
					}
			};
			timer.Start();
			item.PerformClick();
			// Also stops the timer when the item opened no modal form, so it does not outlive this
			// call.
			timer.Stop();
		}

		/// <summary>
		/// Sets the right player to the Computer at depth 3 and the board to 5 wide in Options
		/// </summary>
		private static void SetOptions(MainForm form)
		{
			RunDialog(form.Menu.MenuItems[0].MenuItems[1], delegate(Form settings)
			{
				((RadioButton)Find(settings, "radioButtonComputer2")).Checked = true;
				((NumericUpDown)Find(settings, "numericUpDownDepth2")).Value = 3;
				((NumericUpDown)Find(settings, "numericUpDownWidth")).Value = 5;
				((Button)Find(settings, "buttonOK")).PerformClick();
			});
		}

		/// <summary>
		/// Starts the program with the given stored preferences (null keeps those stored) on a
		/// thread of its own, as MainForm names the thread it starts on, runs the test on it and
		/// closes the program
		/// </summary>
		private static void Run(Action<MainForm> test, params object[] preferences)
		{
			Exception failure = null;
			Thread thread = new Thread(delegate()
			{
				try
				{
					// A null array keeps the stored key as it is; calling Run with no preferences
					// passes an empty array, which still deletes the key, so the program starts
					// with nothing stored.
					if(preferences != null)
					{
						Registry.CurrentUser.DeleteSubKeyTree(PreferencesKey, false);
						RegistryKey key = Registry.CurrentUser.CreateSubKey(PreferencesKey);
						// Preferences come as name/value pairs, so a name without a value throws
						// on the missing index.
						for(int i = 0; i < preferences.Length; i += 2)
							key.SetValue((string)preferences[i], preferences[i + 1]);
						key.Close();
					}
					MainForm form = new MainForm();
					form.Show();
					try
					{
						test(form);
					}
					finally
					{
						form.Close();
					}
				}
				catch(Exception exc)
				{
					// Failures, including failed assertions, are caught on the form's thread and
					// rethrown on the test's thread, where xUnit sees them.
					failure = exc;
				}
			});
			// Windows Forms controls and modal dialogs need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if(failure != null)
				throw new Exception(failure.Message, failure);
		}

		#endregion

		[Fact]
		public void StartShowsARandomBoardWithTheHumanAgainstTheComputer()
		{
			Run(delegate(MainForm form)
			{
				ColorBoard board = WaitForUser(form);
				Assert.Equal(new Size(15, 15), board.Size);
				Assert.Equal(6, board.Colors);
				Assert.Equal("Human", form.game.FirstPlayer.ToString());
				Assert.Equal(7, ((Minimax)form.game.SecondPlayer).Depth);
				Control box = Find(form, "pictureBoxBoard");
				Bitmap shot = new Bitmap(box.Width, box.Height);
				// DrawToBitmap paints the box off screen, so the pixel check does not depend on
				// the window being uncovered. Each sample is the centre of a cell in row 0: on a
				// 300-pixel box, x = 0 gives 10 and box.Height/30 is half a row of 15.
				box.DrawToBitmap(shot, new Rectangle(0, 0, box.Width, box.Height));
				// The top row is painted too.
				for(int x = 0; x < 15; x++)
					Assert.Equal(form.colors[board.GetBoardAt(x, 0)].ToArgb(), shot.GetPixel(box.Width * (2 * x + 1) / 30, box.Height / 30).ToArgb());
			});
		}

		[Fact]
		public void AClickPlaysTheCellsColourAndTheComputerAnswersInItsTime()
		{
			Run(delegate(MainForm form)
			{
				ColorBoard board = WaitForUser(form);
				int x = 0, y = 0;
				// Scans row by row for the first cell whose colour is a legal move, that is, one
				// that neither player holds.
				while(Array.IndexOf(board.Moves(), board.GetBoardAt(x, y)) < 0)
					if(++x == board.Size.Width) { x = 0; y++; }
				ClickCell(form, x, y);
				ColorBoard next = WaitForUser(form);
				// After the human's move and the computer's reply, player 1 holds the clicked
				// colour, and player 2 has left its old colour, since no move may take a colour
				// that either side holds.
				Assert.Equal(board.GetBoardAt(x, y), next.GetColor(1));
				Assert.NotEqual(board.GetColor(2), next.GetColor(2));
				// The play thread hands the status to the window's thread.
				Application.DoEvents();
				StatusBar status = (StatusBar)Find(form, "statusBarMain");
				Assert.StartsWith("Move made in ", status.Panels[0].Text);
				Assert.Equal("Score: " + next.GetCellCount(1) + "/" + next.GetCellCount(2), status.Panels[1].Text);
			});
		}

		[Fact]
		public void ADecidedGameIsFollowedByANewOneWithTheSamePlayers()
		{
			Run(delegate(MainForm form)
			{
				Game first = form.game;
				// With the 3 colours set below, Moves leaves exactly one legal colour per turn, so
				// the tiny 2 by 2 game decides itself quickly. The loop ends when the form puts a
				// new Game in place.
				while(form.game == first)
				{
					ColorBoard board = WaitForUser(form);
					// Rechecked because the game may be replaced while WaitForUser waits.
					if(form.game == first)
						form.MakeMove(board.Moves()[0]);
				}
				Assert.Same(first.FirstPlayer, form.game.FirstPlayer);
				Assert.Same(first.SecondPlayer, form.game.SecondPlayer);
				WaitForUser(form);
			}, "Position width", 2, "Position height", 2, "Number of colors", 3, "Continious play", true);
		}

		[Fact]
		public void NewGameKeepsThePlayers()
		{
			Run(delegate(MainForm form)
			{
				WaitForUser(form);
				Game old = form.game;
				form.Menu.MenuItems[0].MenuItems[0].PerformClick();
				Assert.NotSame(old, form.game);
				Assert.Same(old.SecondPlayer, form.game.SecondPlayer);
				WaitForUser(form);
			});
		}

		[Fact]
		public void OptionsStartANewGameWithThemAndCancelChangesNothing()
		{
			Run(delegate(MainForm form)
			{
				WaitForUser(form);
				Game old = form.game;
				Settings canceled = null;
				RunDialog(form.Menu.MenuItems[0].MenuItems[1], delegate(Form settings)
				{
					canceled = (Settings)settings;
					((RadioButton)Find(settings, "radioButtonComputer1")).Checked = true;
					((Button)Find(settings, "buttonCancel")).PerformClick();
				});
				// Cancel must leave the very same Game object in place.
				Assert.Same(old, form.game);
				// The dialog gives back the name and server it was opened with.
				Assert.Equal("Alpha Better", canceled.PlayerName);
				Assert.Equal(System.Net.Dns.GetHostName(), canceled.Server);
				SetOptions(form);
				Assert.Equal(3, ((Minimax)form.game.SecondPlayer).Depth);
				Assert.Equal(5, WaitForUser(form).Size.Width);
			});
		}

		[Fact]
		public void APaletteClickPlaysItsColourAndClosingHidesIt()
		{
			Run(delegate(MainForm form)
			{
				ColorBoard board = WaitForUser(form);
				MenuItem item = form.Menu.MenuItems[1].MenuItems[1];
				item.PerformClick();
				Palette palette = null;
				foreach(Form open in Application.OpenForms)
					if(open is Palette) palette = (Palette)open;
				int color = board.Moves()[0];
				// The click lands in the middle of the color-th of Colors equal bands: colour 2 of
				// 6 on a 120-pixel palette gives 120*5/12 = 50.
				MouseUp(palette, 10, palette.ClientSize.Height * (2 * color + 1) / (2 * board.Colors));
				Assert.Equal(color, WaitForUser(form).GetColor(1));
				// A click on the close button of the palette's title bar
				MethodInfo wndProc = typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
				// Packs the screen point with y in the high 16 bits and x in the low 16, 8 pixels
				// below the palette's top and 10 left of its right edge.
				IntPtr where = (IntPtr)(((palette.Top + 8) << 16) | (palette.Right - 10));
				foreach(int message in new int[] { 0xA1, 0xA2 })
					wndProc.Invoke(palette, new object[] { Message.Create(palette.Handle, message, (IntPtr)20, where) });
				WaitFor(() => palette.IsDisposed);
				Assert.False(item.Checked);
			});
		}

		[Fact]
		public void ViewHidesBarsAndAMirroredBoardTakesClicksOnTheCellShown()
		{
			Run(delegate(MainForm form)
			{
				ColorBoard board = WaitForUser(form);
				Menu.MenuItemCollection view = form.Menu.MenuItems[1].MenuItems;
				// Toggles three View items; the asserts and the mirrored click below check what
				// they must produce together.
				view[0].PerformClick();
				view[2].PerformClick();
				view[3].PerformClick();
				Assert.False(Find(form, "toolBarMain").Visible);
				Assert.False(Find(form, "statusBarMain").Visible);
				int x = 0, y = 0, height = board.Size.Height;
				// The chosen cell must also differ in colour from its mirror cell, so a click that
				// the form did not mirror would play another colour and fail the assertion.
				while(Array.IndexOf(board.Moves(), board.GetBoardAt(x, y)) < 0
					|| board.GetBoardAt(x, y) == board.GetBoardAt(x, height - 1 - y))
					if(++x == board.Size.Width) { x = 0; y++; }
				// Row height-1-y is where cell (x, y) shows on the flipped board: on 15 rows, row
				// 2 shows as row 12.
				ClickCell(form, x, height - 1 - y);
				Assert.Equal(board.GetBoardAt(x, y), WaitForUser(form).GetColor(1));
			});
		}

		[Fact]
		public void AboutShowsTheProgramVersionAndCopyright()
		{
			Run(delegate(MainForm form)
			{
				string text = null;
				RunDialog(form.Menu.MenuItems[2].MenuItems[0], delegate(Form about)
				{
					foreach(Control control in about.Controls)
						text += control.Text + "\n";
					((Button)Find(about, "buttonOK")).PerformClick();
				});
				Assert.Equal("Alpha Better Color Expansion\nVersion 1.0.0.0\nCopyright © CalvaVan Soft\n&OK\n", text);
			});
		}

		[Fact]
		public void TheComputersDepthAndFieldAreStoredOnExitAndReadAtTheNextStart()
		{
			Run(delegate(MainForm form)
			{
				WaitForUser(form);
				// Closing this first form is what must store depth 3 and width 5.
				SetOptions(form);
			});
			// Passing null keeps the key that the first run stored instead of clearing it.
			Run(delegate(MainForm form)
			{
				Assert.Equal(3, ((Minimax)form.game.SecondPlayer).Depth);
				Assert.Equal(5, ((ColorBoard)form.game.Position).Size.Width);
			}, null);
		}
	}
}
