/*
 * Runs a two-player board game in which players take turns choosing a board color, with the moves
 * made on a separate thread named "Play" while the window draws the board and takes clicks. The
 * constructor loads preferences from the registry and starts the first game, and MainForm_Closing
 * writes them back. NewGame either builds a local game from generator or hands the network setup
 * to its own thread (NewNetworkGame), which connects, registers and reads the start position; both
 * paths end by starting Play. Play calls game.Move in a loop. On a human turn the think function
 * UserMove suspends the play thread until a board click calls MakeMove, which stores the color in
 * lastPlayersColor and resumes the thread. Worker threads touch the window only through
 * BeginInvoke. An old play thread is always stopped by setting stopGame, resuming it and joining
 * it before a new one starts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using System.Net;
using CalvaVan.AlphaBetter;
using CalvaVan.AlphaBetter.ColorExpansion;

namespace CalvaVan.AlphaBetter.ColorExpansion.UI
{
	/// <summary>
	/// Main window of Alpha Better Color Expansion
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Fallback values used when a registry value is missing. The port is the TCP port
		/// NewNetworkGame connects to.
		/// </summary>
		const int DefaultPort = 206;
		const string DefaultName = "Alpha Better";
		const int DefaultDepth = 7;
		const int DefaultWidth = 15;
		const int DefaultHeight = 15;
		const int DefaultColors = 6;
		
		/// <summary>
		/// Index is the color number stored on the board: Redraw paints cell value c with
		/// colors[c]. There are 14 entries, so Settings receives 13 from GetUpperBound(0),
		/// StartGame receives 14 from Length, and a generator with more than 14 colors makes
		/// Array.Copy in ShowHidePalette throw.
		/// </summary>
		public Color[] colors = { Color.Green, Color.Ivory, Color.Orange,
									Color.Firebrick, Color.Turquoise, Color.Blue,
										Color.Black, Color.Khaki, Color.Gray,
											Color.Gold, Color.DarkSalmon, 
												Color.GreenYellow, Color.LimeGreen,
													Color.Magenta };
		#region Variables
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemViewStatus;
		private System.Windows.Forms.MenuItem menuItemViewPalette;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemSettings;
		private System.Windows.Forms.MenuItem menuItemSep1;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemNewGame;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.StatusBar statusBarMain;
		private System.Windows.Forms.StatusBarPanel statusBarPanelStatus;
		private System.Windows.Forms.StatusBarPanel statusBarPanelScore;
		private System.Windows.Forms.MenuItem menuItemGame;
		private System.Windows.Forms.MenuItem menuItemMirrorBoard;
		private System.Windows.Forms.ToolBar toolBarMain;
		private System.Windows.Forms.ToolBarButton toolBarButtonNewGame;
		private System.Windows.Forms.ToolBarButton toolBarButtonSettings;
		private System.Windows.Forms.ToolBarButton toolBarButtonAbout;
		private System.Windows.Forms.ToolBarButton toolBarButtonSeparator;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.MenuItem menuItemViewToolbar;
		private System.Windows.Forms.PictureBox pictureBoxBoard;

		// Program variables
		private Microsoft.Win32.RegistryKey preferences;
		/// <summary>
		/// Null before the first game and after Play dies with an exception; Redraw and the mouse
		/// handlers return early while it is null.
		/// </summary>
		public 	CalvaVan.AlphaBetter.Game game;
		/// <summary>
		/// Search depth for a new Minimax player. On close it is taken back from whichever player
		/// is a Minimax.
		/// </summary>
		private int depth;
		/// <summary>
		/// Template board for local games, and the source of the board size and color count saved
		/// on close.
		/// </summary>
		private ColorBoard generator;
		/// <summary>
		/// Flips board rows vertically both in Redraw and in MouseToField, and changes the score
		/// separator from "/" to "\".
		/// </summary>
		private bool mirrorBoard;
		/// <summary>
		/// When true, the end-of-match victory message box is skipped.
		/// </summary>
		private bool continiousPlay;
		private string server;
		private string netUserName;
		/// <summary>
		/// A non-null netClient is the test used throughout for "a network connection is open".
		/// </summary>
		private TcpClient netClient;
		private NetworkStream netStream;

		// Play thread
		private Thread play;
		/// <summary>
		/// Set by Play when it dies; Redraw, on the window's thread, shows it and exits the
		/// application.
		/// </summary>
		private Exception playDeathException;

		// NetworkGameThread: StartupInformation
		IPlayer passedPlayer1, passedPlayer2;

		private System.ComponentModel.IContainer components = null;
		#endregion

		#region ConstructorDestructorAndComponetsCode

		// Color and status
		private string DefaultHost = Dns.GetHostName();
		/// <summary>
		/// Tells Play and UserMove to unwind. It is set to true before an old play thread is
		/// resumed and joined, and cleared before a new one starts.
		/// </summary>
		private bool stopGame = false;
		/// <summary>
		/// Boxed int of the color last clicked; stays null until the first click, so UserMove parks
		/// again if it wakes without one.
		/// </summary>
		private object lastPlayersColor = null;
		/// <summary>
		/// Null while the palette window is hidden; its presence is the on/off state that
		/// ShowHidePalette toggles.
		/// </summary>
		private Palette palette = null;
		
		public MainForm()
		{
			InitializeComponent();

			// Opens the key for writing so MainForm_Closing can save into it, and creates the key
			// on first run.
			preferences = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
				@"Software\CalvaVan Soft\AlphaBetter\Color Expansion",
				true);
			if(preferences == null)
			{
				// Create preferences key
				preferences = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
					@"Software\CalvaVan Soft\AlphaBetter\Color Expansion");
			}
			// SetValue in MainForm_Closing stores these as ints, which the registry returns as
			// int, so the casts match the stored type.
			depth = (int)preferences.GetValue("Minimal depth", DefaultDepth);
			generator = new ColorBoard(new Size((int)preferences.GetValue("Position width", DefaultWidth),
												(int)preferences.GetValue("Position height", DefaultHeight)),
												(int)preferences.GetValue("Number of colors", DefaultColors),
												1);
			// Booleans are written by SetValue as their text, "True" or "False", so they are read
			// back by comparing ToString() with "True"; the bool defaults give the same text.
			menuItemViewPalette.Checked = preferences.GetValue("View palette", false).ToString().Equals("True");
			menuItemViewStatus.Checked = statusBarMain.Visible = preferences.GetValue("View status bar", true).ToString().Equals("True");
			menuItemViewToolbar.Checked = toolBarMain.Visible = preferences.GetValue("View toolbar", true).ToString().Equals("True");
			mirrorBoard = preferences.GetValue("Mirror board", false).ToString().Equals("True");
			continiousPlay = preferences.GetValue("Continious play", false).ToString().Equals("True");
			netUserName = preferences.GetValue("Network user name", DefaultName).ToString();
			// A stored "localhost" is replaced by this machine's host name.
			server = preferences.GetValue("Network server", DefaultHost) as string;
			if(server.Equals("localhost")) server = DefaultHost;

			// Initialize settings
			menuItemMirrorBoard.Checked = mirrorBoard;
			// UserMove checks thread names, so the window's thread gets a name that differs from
			// "Play".
			Thread.CurrentThread.Name = "Main";

			// Start up
			NewGame();
		}
		#endregion

		#region NewGame
		/// <summary>
		/// Starts a new game, with a human against the computer or with the current players
		/// </summary>
		public void NewGame()
		{
			// The first call, before any game exists, sets a human against a Minimax of the stored
			// depth; later calls replay with the same two players.
			if(game == null)
				NewGame(
					new DelegatePlayer(new ThinkFunction(UserMove), "Human"),
					new Minimax(depth));
			else NewGame(game.FirstPlayer, game.SecondPlayer);
		}
		/// <summary>
		/// Create a network game scenario, depending on which player that's connecting
		/// the game is determined
		/// </summary>
		private void NewNetworkGame()
		{
			// Runs on its own thread and gets its players through passedPlayer1/2. The
			// NetworkPlayer side is the remote opponent, and the other side plays locally.
			IPlayer player1 = passedPlayer1;
			IPlayer player2 = passedPlayer2;
			NetworkPlayer netPlayer = (player1 is NetworkPlayer ? player1 : player2) as NetworkPlayer;
			IPlayer localPlayer = player1 is NetworkPlayer ? player2 : player1;
			// A network game that is being played is left: its connection is closed and its play
			// thread stopped before a start is read, and the Remote player registers anew.
			if(play != null && netClient != null)
			{
				// stopGame is set before the stream is closed, so when the closed stream throws
				// inside Play, its catch ends quietly instead of reporting an error.
				stopGame = true;
				netStream.Close();
				netClient.Close();
				netClient = null;
				// A thread parked in UserMove must be resumed to see stopGame and return, or Join
				// would wait forever.
				if(play.ThreadState == ThreadState.Suspended) play.Resume();
				play.Join();
			}
			bool serverStart;
			int playerId;
			ColorBoard initialPosition;
			try
			{
				// The client is still open here only when a finished network match restarts
				// through Play's BeginInvoke(NewGame), which clears play. That restart reuses the
				// connection and skips registration.
				if(netClient == null)
				{
					// Opening connection with server
					SetPanelText(statusBarPanelStatus, "Connecting to " + server + "...");
					try
					{
						// The constructor connects at once and throws SocketException when the
						// host cannot be reached.
						netClient = new TcpClient(server, DefaultPort);
						netStream = netClient.GetStream();
					}
					catch (SocketException)
					{
						MessageBox.Show(this, "Failed to connect to " + server + ".", this.Text);
						SetPanelText(statusBarPanelStatus, "Ready.");
						return;
					}
					// Conneted, now registering
					SetPanelText(statusBarPanelStatus, "Registering...");
					// When registration fails, the fields are cleared so the next network game
					// connects again from scratch.
					if(!netPlayer.Register(netClient, netUserName))
					{
						SetPanelText(statusBarPanelStatus, "Ready.");
						MessageBox.Show("There was an error while connecting to server.");
						netStream = null;
						netClient = null;
						return;
					}
					SetPanelText(statusBarPanelStatus, "Waiting for opponent...");
				}
				else SetPanelText(statusBarPanelStatus, "Starting game...");
				// Registered, and we've got our opponent
				if(!netPlayer.StartGame(colors.Length, out serverStart, out playerId, out initialPosition))
				{
					netStream = null;
					netClient = null;
					SetPanelText(statusBarPanelStatus, "Ready.");
					MessageBox.Show(this, "Protocol mismatch.", this.Text);
					return;
				}
			}
			// A newer game that closed this connection while it was read owns the connection and the
			// status bar now, so this start ends quietly.
			catch(IOException)
			{
				return;
			}
			catch(ObjectDisposedException)
			{
				return;
			}

			// Update local colors
			if(palette != null)
			{
				// Two toggles close the palette and reopen it, rebuilding it with the current
				// color count. BeginInvoke runs them on the window's thread.
				BeginInvoke(new MethodInvoker(this.ShowHidePalette));
				BeginInvoke(new MethodInvoker(this.ShowHidePalette));
			}
			// Set our player IPlayer
			IPlayer[] players = new IPlayer[3];
			// When serverStart is true, the local player takes the playerId slot; otherwise the
			// network player takes it. For example, with playerId 2 and serverStart false, slot 2
			// gets netPlayer and the slot from Position.NextTo(2) gets localPlayer.
			players[playerId] = serverStart ? localPlayer : netPlayer;
			players[Position.NextTo(playerId)] = serverStart ? netPlayer : localPlayer;
			// Start the game
			SetPanelText(statusBarPanelStatus, "Ready.");
			game = new CalvaVan.AlphaBetter.Game(initialPosition, players[1], players[2]);
			game.Position = initialPosition;
			// A local game started while this thread waited may still be playing, so it is stopped
			// the same way before the network game takes over.
			if(play != null)
			{
				stopGame = true;
				if(play.ThreadState == ThreadState.Suspended) play.Resume();
				play.Join();
			}
			stopGame = false;
			play = new Thread(new ThreadStart(this.Play));
			play.Name = "Play";
			play.Start();
			stopGame = false;
			// This runs off the window's thread, so the repaint is posted rather than called.
			BeginInvoke(new MethodInvoker(pictureBoxBoard.Refresh));
		}
		/// <summary>
		/// Starts a new game with two players
		/// </summary>
		/// <param name="player1">First player</param>
		/// <param name="player2">Second player</param>
		private void NewGame(IPlayer player1, IPlayer player2)
		{
			// Pauses a running play thread so it makes no move while the game is replaced. This
			// overload runs on the window's thread.
			if(play != null)
				if(play.ThreadState == ThreadState.Running)
					play.Suspend();
			statusBarPanelStatus.Text = "Ready.";
			// Check if its a network request
			if(player1 is NetworkPlayer || player2 is NetworkPlayer)
			{
				// ThreadStart takes no arguments, so the players go through fields. The connection
				// and the wait for an opponent run off the window's thread so the window stays
				// responsive.
				passedPlayer1 = player1;
				passedPlayer2 = player2;
				new Thread(new ThreadStart(this.NewNetworkGame)).Start();
				return;
			}
			// Starting a local game drops any open network connection.
			if(netClient != null)
			{
				netStream.Close();
				netClient.Close();
				netClient = null;
			}
			// Initialize a new game
			game = new CalvaVan.AlphaBetter.Game(generator, player1, player2);
			// Start playing
			if(play != null)
			{
				stopGame = true;
				if(play.ThreadState == ThreadState.Suspended) play.Resume();
				play.Join();
			}
			stopGame = false;
			play = new Thread(new ThreadStart(this.Play));
			play.Name = "Play";
			play.Start();
			stopGame = false;
			pictureBoxBoard.Refresh();
		}
		/// <summary>
		/// Runs the settings dialog
		/// </summary>
		private void Settings()
		{
			// UserMove is passed as the think function for any human player the dialog creates.
			Settings settings = new Settings(new IPlayer[] { game.FirstPlayer, game.SecondPlayer },
				generator, colors.GetUpperBound(0),
				mirrorBoard, continiousPlay, netUserName, server,
				new ThinkFunction(this.UserMove));
			Cursor oldCursor = pictureBoxBoard.Cursor;
			pictureBoxBoard.Cursor = Cursors.Arrow;
			// Only a thread this method suspended is resumed on cancel, so a thread parked in
			// UserMove stays parked waiting for a click.
			bool willResume = false;
			if(play != null)
				if(play.ThreadState == ThreadState.Running)
				{
					willResume = true;
					play.Suspend();
				}
			if(settings.ShowDialog(this) == DialogResult.Cancel)
			{
				// Canceled
				pictureBoxBoard.Cursor = oldCursor;
				if(willResume) play.Resume();
			}
			else
			{
				// Ok, adjusting new game
				generator = settings.Generator;
				netUserName = settings.PlayerName;
				server = settings.Server;
				continiousPlay = settings.ContiniousPlay;
				// Update local colors
				if(palette != null)
				{
					// Toggling twice rebuilds the open palette with the new generator's color
					// count.
					this.ShowHidePalette();
					this.ShowHidePalette();
				}
				// Initialize new game
				NewGame(settings.Player(1), settings.Player(2));
			}
		}
		#endregion

		#region GameLogicAndInteraction
		// Calls UserMove at next Play iteration
		/// <summary>
		/// Takes a new position and keyholder, follows up on game logic
		/// and interaction with user at next Play cycle
		/// </summary>
		/// <param name="pos">Old position</param>
		/// <returns>New updated position</returns>
		private Position UserMove(Position pos)
		{
			// play.Suspend below parks the play thread. Called from any other thread, it would
			// freeze the game thread rather than wait, so other callers are refused.
			if(Thread.CurrentThread.Name != "Play")
				throw new InvalidOperationException("Calling UserMove from invalid thread " + Thread.CurrentThread.Name);
			Position newPos = null;
			// Each pass parks until MakeMove or a stop resumes the thread. A color the position
			// rejects (MakeMove returns null) shows a message and parks again. An accepted move's
			// position is cloned before it is returned.
			while(newPos == null)
			{
				play.Suspend();
				if(stopGame) return null;
				if(lastPlayersColor != null)
				{
					int color = (int)lastPlayersColor;
					newPos = pos.MakeMove(color);
					if(newPos == null) MessageBox.Show(this, "Incorrect move.", this.Text);
						else newPos = newPos.Clone() as Position;
				}
			}
			if(stopGame) return null;
			return newPos;
		}
		/// <summary>
		/// Main play thread
		/// </summary>
		private void Play()
		{
			// The inner loop makes one move per pass until a side wins, a network opponent aborts,
			// or stopGame is set. A false return from game.Move leaves the loop with victory still
			// 0.
			try
			{
				double totalElapsedTime = 0;
				while(!stopGame)
				{
					int victory = 0;
					bool opponentAborted = false, computerMoved = false;
					// Match start loop
					while(!stopGame && victory == 0 && !opponentAborted)
					{
						try
						{
							// The player type is read before Move because CurrentPlayer changes
							// once the move is made.
							bool isComputerMove = game.Player(game.CurrentPlayer) is Minimax;
							bool isNetworkMove = game.Player(game.CurrentPlayer) is NetworkPlayer;
							// Computer move condition followup
							if(isComputerMove)
							{
								computerMoved = true;
								SetPanelText(statusBarPanelStatus, "Making move, please wait...");
								SetBoardCursor(Cursors.WaitCursor);
							}
							// Network move condition followup
							if(isNetworkMove)
							{
								NetworkPlayer p = game.Player(game.CurrentPlayer) as NetworkPlayer;
								SetPanelText(statusBarPanelStatus, p.RemoteName == null
									? "Waiting for opponent's move, please wait..."
									: ("Waiting for " + p.RemoteName + " to move, please wait..."));
								SetBoardCursor(Cursors.WaitCursor);
							}
							// Move
							System.DateTime startTime = System.DateTime.Now;
							if(!game.Move()) break;
							// Computer move condition followup
							if(isComputerMove)
							{
								TimeSpan elapsed = System.DateTime.Now.Subtract(startTime);
								// Seconds truncated to whole milliseconds: 1234.7 ms becomes 1234,
								// then 1234*1000/1000000 = 1.234.
								float elapsedSeconds = ((int)elapsed.TotalMilliseconds*1000/1000000.0f);
								SetPanelText(statusBarPanelStatus, "Move made in " + elapsedSeconds + " seconds. Ready.");
								totalElapsedTime += elapsedSeconds;
							}
							// Update score
							ColorBoard cboard = game.Position as ColorBoard;
							// Cell counts of players 1 and 2; for example 40 and 35 show "Score:
							// 40/35", or "Score: 40\35" when mirrored.
							SetPanelText(statusBarPanelScore, "Score: " + cboard.GetCellCount(1) + (mirrorBoard ? "\\" : "/") + cboard.GetCellCount(2));
							// Network move condition followup
							if(isNetworkMove)
							{
								SetPanelText(statusBarPanelStatus, "Ready.");
							}
							// VICTORY?
							if(netClient != null && game.Player(game.CurrentPlayer) is NetworkPlayer)
							{
								NetworkPlayer player = game.Player(game.CurrentPlayer) as NetworkPlayer;
								victory = player.ServerVictory; // field updated during message exchange
								opponentAborted = player.Aborted; // field updated during message exchange
							}
							else
							{
								victory = game.Position.Victory();
							}
							SetBoardCursor(Cursors.Arrow);
							BeginInvoke(new MethodInvoker(pictureBoxBoard.Refresh));
						}
						catch(InvalidMoveException exc)
						{
							if(stopGame) break;
							if(!(exc.Player is NetworkPlayer)) throw; // move generator is not to be trusted
							NetworkPlayer player = exc.Player as NetworkPlayer;
							victory = player.ServerVictory; // field updated during message exchange
							if(player.Aborted)
							{
								opponentAborted = true;
								if(netStream != null) netStream.Close();
								netStream = null;
								netClient.Close();
								netClient = null;
							}
						}
					}
					// End of game status bar notes
					if(!stopGame)
					{
						SetBoardCursor(Cursors.Arrow);
						if(opponentAborted)
						{
							SetPanelText(statusBarPanelStatus, "Ready.");
							MessageBox.Show(this, "Server aborted the game.", this.Text);
						}
						else
						{
							// The total is truncated to milliseconds, e.g. 3.14159 becomes 3141,
							// which shows as 3.141.
							SetPanelText(statusBarPanelStatus, computerMoved ?
								"Total thinking time: " + ((int)(totalElapsedTime*1000)/1000.0f) + " seconds."
								: "Ready.");
							// Update score, if on network
							if(netClient != null)
							{
								// Retrieve score from 'serverside' NetworkPlayer
								NetworkPlayer netPlayer = (game.FirstPlayer is NetworkPlayer
									? game.FirstPlayer
									: game.SecondPlayer) as NetworkPlayer;
								// The server's score, when it sent one, replaces the local
								// cell-count score.
								if(netPlayer.Score != null)
									SetPanelText(statusBarPanelScore, "Score: " + netPlayer.Score[0]
										+ (mirrorBoard ? "\\" : "/") + netPlayer.Score[1]);
							}
							// Victory message, naming the side when both players share a name
							if(!continiousPlay)
							{
								// With equal names, such as two "Human" players, the side is
								// added: victory 1 reads "First", anything else "Second".
								if(game.FirstPlayer.ToString().Equals(game.SecondPlayer.ToString()))
									MessageBox.Show(this, game.Player(victory).ToString()
										+ " (" + (victory == 1 ? "First" : "Second") + ") won!", this.Text);
								else
									MessageBox.Show(this, game.Player(victory).ToString() + " won!", this.Text);
							}
						}
						// Start anew
						victory = 0;
						opponentAborted = false;
						computerMoved = false;
						totalElapsedTime = 0;
						// Clear play before the restart. NewGame joins any non-null play thread,
						// and this thread cannot join itself.
						play = null;
						// The restart runs on the window's thread, which makes the new game's
						// controls.
						BeginInvoke(new MethodInvoker(NewGame));
						return;
					}
				}
			}
			catch(Exception exc)
			{
				// A game that is being stopped, its connection closed under it, ends quietly.
				if(stopGame) return;
				// The exception is kept for Redraw, and play and game are cleared so the mouse
				// handlers and Redraw stop using them.
				playDeathException = exc;
				play = null;
				game = null;
				// A window that is already closed has no one left to show it to.
				if(IsHandleCreated) BeginInvoke(new MethodInvoker(pictureBoxBoard.Refresh));
			}
		}
		#endregion

		#region GraphicsAndInteraction
		/// <summary>
		/// Main draw routines
		/// </summary>
		/// <param name="g">Graphics to be drawn at</param>
		private void Redraw(Graphics g)
		{

			// Ensure palette
			if(menuItemViewPalette.Checked && palette == null)
				ShowHidePalette();
			// Checked before the null-game return, because a dead play thread leaves game null.
			if(playDeathException != null)
			{
				// Critical error this must be given high priority
				Exception exc = playDeathException;
				// Cleared before the modal box so a repaint while it is open does not show the
				// error again.
				playDeathException = null;
				MessageBox.Show(this,
					"An error has occured in Alpha Better Color Expansion." +
					"The program will now close, and current game will be lost.\n" +
					"It's recommended that you make a screenshot of this and send it to the development team.\n" +
					"\n" +
					"Technical information:\n" + exc.Message + "\n" + exc.StackTrace,
					this.Text);
				Application.Exit();
				return;
			}
			if(game == null) return;
			// Pre calculations
			ColorBoard cboard = (ColorBoard)game.Position;
			Rectangle r = pictureBoxBoard.DisplayRectangle;
			RectangleF pos = new RectangleF(r.X, r.Y, r.Width, r.Height);
			// Cell size is the display area divided by the board size; for example, 480x356 pixels
			// over 15x15 cells gives 32 x about 23.7 pixels.
			pos.Height /= cboard.Size.Height;
			pos.Width /= cboard.Size.Width;
			Brush colorBrush = null;
			// Draw all
			for(int i=0; i < cboard.Size.Width; i++)
				for(int j=0; j < cboard.Size.Height; j++)
				{
					int color = cboard.GetBoardAt(i, j);
					colorBrush = new SolidBrush(colors[color]);
					// When mirrored, row j is drawn at Height-1-j; with 15 rows, row 0 is drawn at
					// the bottom, in place 14.
					RectangleF clip = new RectangleF(
						i*pos.Width+pos.Left,
						(mirrorBoard ? cboard.Size.Height-1-j : j)*pos.Height+pos.Top, 
						pos.Width, pos.Height);
					// Only cells inside the area being repainted are filled; each brush is
					// disposed either way.
					if(clip.IntersectsWith(g.ClipBounds))
						g.FillRectangle(colorBrush, clip);
					colorBrush.Dispose();
				}
		}

		// Hide/view palette
		/// <summary>
		/// Shows/hides palette
		/// </summary>
		public void ShowHidePalette()
		{
			// The palette shows only the first generator.Colors entries of colors, which are the
			// colors in play.
			if(palette == null)
			{
				menuItemViewPalette.Checked = true;
				// Slice palette
				Color[] playPalette = new Color[generator.Colors];
				Array.Copy(colors, 0, playPalette, 0, playPalette.Length);
				// Create and show palette
				palette = new Palette(this, playPalette);
				palette.Show();
			}
			else
			{
				menuItemViewPalette.Checked = false;
				// Disposing the palette closes its window; null marks it hidden.
				palette.Dispose();
				palette = null;
			}
		}
		/// <summary>
		/// Delegate function to MakeMove method
		/// </summary>
		/// <param name="color">Color</param>
		public void MakeMove(int color)
		{
			// Clicks count only on a human (DelegatePlayer) turn; during a computer or network
			// move they are ignored.
			if(game.Player(game.CurrentPlayer) is DelegatePlayer)
			{
				lastPlayersColor = color;
				// This resumes the play thread that is parked in UserMove, which then picks up
				// lastPlayersColor. The thread is read once: Play clears the field when the move ends the game.
				Thread thread = play;
				while(thread != null && thread.ThreadState == ThreadState.Suspended)
					thread.Resume();
			}
		}
		/// <summary>
		/// Graphically converts mouse coordinates (x, y) to game field location and stores it in x and y
		/// Field coordinates may be less than zero depending on where the board was clicked
		/// </summary>
		/// <param name="mouseX">Mouse x coordinate</param>
		/// <param name="mouseY">Mouse y coordinate</param>
		/// <param name="x">Square x coordinate (may be &lt; 0)</param>
		/// <param name="y">Square y coordinate (may be &lt; 0)</param>
		private void MouseToField(int mouseX, int mouseY, out int x, out int y)
		{
			// Maps a point using the same cell-size division as Redraw, undoing the mirror. For
			// example, (100, 50) with 32x23.7 cells gives column 3, row 2, or row 12 when mirrored
			// on a board with 15 rows.
			ColorBoard cboard = game.Position as ColorBoard;
			Graphics g = pictureBoxBoard.CreateGraphics();
			RectangleF clip = g.VisibleClipBounds;
			g.Dispose();
			clip.Height /= cboard.Size.Height;
			clip.Width /= cboard.Size.Width;
			x = (int)((mouseX-clip.Left)/clip.Width);
			y = (int)((mouseY-clip.Top)/clip.Height);
			if(mirrorBoard) y = cboard.Size.Height-1-y;
		}
		/// <summary>
		/// Shows a text in a status bar panel; the window's thread makes the change
		/// </summary>
		/// <param name="panel">Status bar panel</param>
		/// <param name="text">Text to show</param>
		private void SetPanelText(StatusBarPanel panel, string text)
		{
			// BeginInvoke returns at once and the text changes later on the window's thread, which
			// lets the play and network threads call this.
			BeginInvoke(new MethodInvoker(delegate { panel.Text = text; }));
		}
		/// <summary>
		/// Sets the board's cursor; the window's thread makes the change
		/// </summary>
		/// <param name="cursor">Cursor to show</param>
		private void SetBoardCursor(Cursor cursor)
		{
			// Same posting pattern as SetPanelText, so worker threads can switch the board cursor.
			BeginInvoke(new MethodInvoker(delegate { pictureBoxBoard.Cursor = cursor; }));
		}
		#endregion

		#region Controls
		// Form controls trigger code
		private void menuItemNewGame_Click(object sender, System.EventArgs e)
		{
			NewGame();
		}

		private void menuItemSettings_Click(object sender, System.EventArgs e)
		{
			Settings();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Saves preferences, then shuts down the connection and the play thread.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Evaluate new depth
			if(game != null)
			{
				// The second player's depth wins when both are Minimax. For example, a human
				// against Minimax(5) saves 5. With no Minimax, the loaded depth is saved
				// unchanged.
				if(game.SecondPlayer is Minimax)
					depth = (game.SecondPlayer as Minimax).Depth;
				else if(game.FirstPlayer is Minimax)
					depth = (game.FirstPlayer as Minimax).Depth;
			}
			// Write to registy
			preferences.SetValue("Minimal depth", depth);
			// Ints and bools are written in the forms the constructor's casts and "True"
			// comparisons expect.
			preferences.SetValue("Position width", generator.Size.Width);
			preferences.SetValue("Position height", generator.Size.Height);
			preferences.SetValue("Number of colors", generator.Colors);
			preferences.SetValue("View status bar", statusBarMain.Visible);
			preferences.SetValue("View toolbar", toolBarMain.Visible);
			preferences.SetValue("View palette", palette != null);
			preferences.SetValue("Mirror board", mirrorBoard);
			preferences.SetValue("Continious play", continiousPlay);
			preferences.SetValue("Network user name", netUserName);
			preferences.SetValue("Network server", server);
			// Stop networking
			if(netClient != null)
			{
				// Closing the connection first lets a play thread waiting on the network hit a
				// closed stream and end.
				if(netStream != null) netStream.Close();
				netClient.Close();
			}
			// Abort and dispose play thread
			if(play != null)
			{
				// With stopGame set, a parked thread is resumed and joined until it leaves the
				// suspended state. A thread still running after that is aborted.
				stopGame = true;
				while(play.ThreadState == ThreadState.Suspended)
				{
					play.Resume();
					play.Join();
				}
				if(play.ThreadState == ThreadState.Running) play.Abort();
			}
		}

		/// <summary>
		/// The board fills the remaining space, so showing or hiding a bar changes its size and it
		/// is redrawn.
		/// </summary>
		private void menuItemViewStatus_Click(object sender, System.EventArgs e)
		{
			// Reverse value
			statusBarMain.Visible = menuItemViewStatus.Checked = !statusBarMain.Visible;
			// Redraw board
			pictureBoxBoard.Refresh();
		}

		private void menuItemViewPalette_Click(object sender, System.EventArgs e)
		{
			ShowHidePalette();
		}

		private void menuItemViewToolbar_Click(object sender, System.EventArgs e)
		{
			// Reverse value
			toolBarMain.Visible = menuItemViewToolbar.Checked = !toolBarMain.Visible;
			// Redraw board
			pictureBoxBoard.Refresh();		
		}

		/// <summary>
		/// The flag drives both drawing and click mapping, so a repaint is enough to flip the
		/// board.
		/// </summary>
		private void menuItemMirrorBoard_Click(object sender, System.EventArgs e)
		{
			// Reverse value
			mirrorBoard = menuItemMirrorBoard.Checked = !mirrorBoard;
			// Redraw board
			pictureBoxBoard.Refresh();
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			new AboutBox().ShowDialog(this);
		}

		private void toolBarMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by reference to the fields created in InitializeComponent.
			if(e.Button.Equals(toolBarButtonNewGame)) NewGame();
			else if(e.Button.Equals(toolBarButtonSettings)) Settings();
			else if(e.Button.Equals(toolBarButtonAbout)) new AboutBox().ShowDialog(this);
		}
		private void pictureBoxBoard_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(game == null) return;
			if(play == null) return;
			// A move is taken only while the play thread is suspended, which is where UserMove
			// waits.
			if(play.ThreadState != ThreadState.Suspended) return;
			ColorBoard cboard = game.Position as ColorBoard;
			if(e.Button == MouseButtons.Left)
			{
				int x, y;
				this.MouseToField(e.X, e.Y, out x, out y);
				// MouseToField can give coordinates outside the board, so both bounds are checked
				// before the cell is read.
				if(x >= 0 && y >= 0)
					if(x < cboard.Size.Width && y < cboard.Size.Height)
					{
						int color = cboard.GetBoardAt(x, y);
						this.MakeMove(color);
					}
			}
		}
		private void pictureBoxBoard_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(game == null) return;
			// No hover feedback while a computer or network move shows the wait cursor.
			if(pictureBoxBoard.Cursor == Cursors.WaitCursor) return;
			int x, y;
			this.MouseToField(e.X, e.Y, out x, out y);
			ColorBoard cboard = game.Position as ColorBoard;
			if(x >= 0 && y >= 0)
				if(x < cboard.Size.Width && y < cboard.Size.Height)
				{
					int color = cboard.GetBoardAt(x, y);
					// Cells holding either player's current color (GetColor) show the No cursor.
					bool allowed = color != cboard.GetColor(1) && color != cboard.GetColor(2);
					pictureBoxBoard.Cursor = allowed ? Cursors.Arrow : Cursors.No;
				}
				else pictureBoxBoard.Cursor = Cursors.Arrow;
			else pictureBoxBoard.Cursor = Cursors.Arrow;
		}
		private void pictureBoxBoard_MouseLeave(object sender, System.EventArgs e)
		{
			// Restores the arrow after a No cursor; a wait cursor is left alone.
			if(pictureBoxBoard.Cursor == Cursors.No)
				pictureBoxBoard.Cursor = Cursors.Arrow;
		}
		/// <summary>
		/// Cell sizes depend on the board size, so any resize repaints.
		/// </summary>
		private void pictureBoxBoard_Resize(object sender, System.EventArgs e)
		{
			pictureBoxBoard.Refresh();
		}

		private void pictureBoxBoard_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Redraw(e.Graphics);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here.
			if( disposing )
			{

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		// Initialize UI component
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemGame = new System.Windows.Forms.MenuItem();
			this.menuItemNewGame = new System.Windows.Forms.MenuItem();
			this.menuItemSettings = new System.Windows.Forms.MenuItem();
			this.menuItemSep1 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemViewToolbar = new System.Windows.Forms.MenuItem();
			this.menuItemViewPalette = new System.Windows.Forms.MenuItem();
			this.menuItemViewStatus = new System.Windows.Forms.MenuItem();
			this.menuItemMirrorBoard = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.statusBarMain = new System.Windows.Forms.StatusBar();
			this.statusBarPanelStatus = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelScore = new System.Windows.Forms.StatusBarPanel();
			this.toolBarMain = new System.Windows.Forms.ToolBar();
			this.toolBarButtonNewGame = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSettings = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAbout = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
			this.pictureBoxBoard = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelScore)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemGame,
																					 this.menuItemView,
																					 this.menuItemHelp});
			// 
			// menuItemGame
			// 
			this.menuItemGame.Index = 0;
			this.menuItemGame.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemNewGame,
																						 this.menuItemSettings,
																						 this.menuItemSep1,
																						 this.menuItemExit});
			this.menuItemGame.Text = "&Game";
			// 
			// menuItemNewGame
			// 
			this.menuItemNewGame.Index = 0;
			this.menuItemNewGame.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItemNewGame.Text = "&New game";
			this.menuItemNewGame.Click += new System.EventHandler(this.menuItemNewGame_Click);
			// 
			// menuItemSettings
			// 
			this.menuItemSettings.Index = 1;
			this.menuItemSettings.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuItemSettings.Text = "&Options...";
			this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
			// 
			// menuItemSep1
			// 
			this.menuItemSep1.Index = 2;
			this.menuItemSep1.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 3;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemView
			// 
			this.menuItemView.Index = 1;
			this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemViewToolbar,
																						  this.menuItemViewPalette,
																						  this.menuItemViewStatus,
																						  this.menuItemMirrorBoard});
			this.menuItemView.Text = "&View";
			// 
			// menuItemViewToolbar
			// 
			this.menuItemViewToolbar.Index = 0;
			this.menuItemViewToolbar.Text = "&Toolbar";
			this.menuItemViewToolbar.Click += new System.EventHandler(this.menuItemViewToolbar_Click);
			// 
			// menuItemViewPalette
			// 
			this.menuItemViewPalette.Index = 1;
			this.menuItemViewPalette.Text = "&Palette";
			this.menuItemViewPalette.Click += new System.EventHandler(this.menuItemViewPalette_Click);
			// 
			// menuItemViewStatus
			// 
			this.menuItemViewStatus.Index = 2;
			this.menuItemViewStatus.Text = "&Status bar";
			this.menuItemViewStatus.Click += new System.EventHandler(this.menuItemViewStatus_Click);
			// 
			// menuItemMirrorBoard
			// 
			this.menuItemMirrorBoard.Index = 3;
			this.menuItemMirrorBoard.Text = "&Mirror board vertically";
			this.menuItemMirrorBoard.Click += new System.EventHandler(this.menuItemMirrorBoard_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 2;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemAbout});
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// statusBarMain
			// 
			this.statusBarMain.Location = new System.Drawing.Point(0, 379);
			this.statusBarMain.Name = "statusBarMain";
			this.statusBarMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																							 this.statusBarPanelStatus,
																							 this.statusBarPanelScore});
			this.statusBarMain.ShowPanels = true;
			this.statusBarMain.Size = new System.Drawing.Size(480, 22);
			this.statusBarMain.TabIndex = 0;
			// 
			// statusBarPanelStatus
			// 
			this.statusBarPanelStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelStatus.Text = "Ready.";
			this.statusBarPanelStatus.Width = 232;
			// 
			// statusBarPanelScore
			// 
			this.statusBarPanelScore.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelScore.Text = "Score:";
			this.statusBarPanelScore.Width = 232;
			// 
			// toolBarMain
			// 
			this.toolBarMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						   this.toolBarButtonNewGame,
																						   this.toolBarButtonSettings,
																						   this.toolBarButtonSeparator,
																						   this.toolBarButtonAbout});
			this.toolBarMain.Divider = false;
			this.toolBarMain.DropDownArrows = true;
			this.toolBarMain.ImageList = this.imageListToolbar;
			this.toolBarMain.Name = "toolBarMain";
			this.toolBarMain.ShowToolTips = true;
			this.toolBarMain.Size = new System.Drawing.Size(480, 23);
			this.toolBarMain.TabIndex = 1;
			this.toolBarMain.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBarMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarMain_ButtonClick);
			// 
			// toolBarButtonNewGame
			// 
			this.toolBarButtonNewGame.ImageIndex = 0;
			this.toolBarButtonNewGame.ToolTipText = "Start a new game";
			// 
			// toolBarButtonSettings
			// 
			this.toolBarButtonSettings.ImageIndex = 2;
			this.toolBarButtonSettings.ToolTipText = "Change program settings";
			// 
			// toolBarButtonSeparator
			// 
			this.toolBarButtonSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonAbout
			// 
			this.toolBarButtonAbout.ImageIndex = 1;
			this.toolBarButtonAbout.ToolTipText = "Display program information, version and copyright";
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListToolbar.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pictureBoxBoard
			// 
			this.pictureBoxBoard.BackColor = System.Drawing.Color.Transparent;
			this.pictureBoxBoard.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxBoard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxBoard.Location = new System.Drawing.Point(0, 23);
			this.pictureBoxBoard.Name = "pictureBoxBoard";
			this.pictureBoxBoard.Size = new System.Drawing.Size(480, 356);
			this.pictureBoxBoard.TabIndex = 2;
			this.pictureBoxBoard.TabStop = false;
			this.pictureBoxBoard.Resize += new System.EventHandler(this.pictureBoxBoard_Resize);
			this.pictureBoxBoard.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxBoard_Paint);
			this.pictureBoxBoard.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxBoard_MouseUp);
			this.pictureBoxBoard.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxBoard_MouseMove);
			this.pictureBoxBoard.MouseLeave += new System.EventHandler(this.pictureBoxBoard_MouseLeave);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 401);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pictureBoxBoard,
																		  this.toolBarMain,
																		  this.statusBarMain});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Alpha Better Color Expansion";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelScore)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Main
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// The constructor loads preferences and starts the first game before the message loop
			// runs.
			Application.Run(new MainForm());
		}
		#endregion
	}
}
