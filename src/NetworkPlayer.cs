/*
 * Plays the remote side of a color expansion game over a TCP connection to a game server, as an
 * IPlayer. Register sends the user name and swaps a version byte with the server. StartGame then
 * parses the opening messages into a ColorBoard. After that, each Think call sends the local move,
 * unless the position is still the start one, and blocks until the server answers. Every value on
 * the wire is a little-endian 4-byte int read by ReceiveInt. The fields victory, aborted, the
 * scores and remoteName are set while reading and exposed through the properties.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace CalvaVan.AlphaBetter.ColorExpansion
{
	/// <summary>
	/// Summary description for NetworkPlayer.
	/// </summary>
	public class NetworkPlayer : IPlayer
	{
		private TcpClient netClient;
		private NetworkStream netStream;
		/// <summary>
		/// Version byte the server sent in Register; 2 or higher turns on the acknowledgement in
		/// StartGame and the remote name in ToString.
		/// </summary>
		private int serverVersion;

		private bool aborted = false;

		private ColorBoard startPosition;
		/// <summary>
		/// 0 while no result has arrived, 1 when score0 beat score1, 2 otherwise (ties included);
		/// set by ReceiveMove.
		/// </summary>
		private int victory = 0;
		private int score0;
		private int score1;

		private string userName;
		private string remoteName;

		public NetworkPlayer ()
		{
		}

		/// <summary>
		/// Sends the name as ASCII followed by a zero byte, takes one byte back as the server
		/// version and answers with the byte 1. Returns false and closes the connection only when
		/// that version byte cannot be read.
		/// </summary>
		public bool Register (TcpClient client, string userName)
		{
			netClient = client;
			netStream = client.GetStream ();
			
			this .userName = userName;
			byte[] buffer = new byte[2000];
			int length = Encoding.ASCII.GetBytes (userName, 0, userName.Length, buffer, 0);
			buffer[length] = 0;
			netStream.Write (buffer, 0, length + 1);

			if (netStream.Read (buffer, 0, 1) != 1)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				return false;
			}
			serverVersion = buffer[0];

			buffer[0] = 1;
			netStream.Write (buffer, 0, 1);
			return true;
		}

		/// <summary>
		/// Reads the game setup as a fixed sequence of ints, where each value is preceded by the
		/// int 4, matching its 4-byte size. Any mismatch or out-of-range value closes the
		/// connection and returns false with cleared outputs. Messages of type 1 before the type 0
		/// setup are skipped by the loop below.
		/// </summary>
		public bool StartGame (int maxColors, out bool amIFirst, out int currentPlayer, out ColorBoard startPosition)
		{
			if (ReceiveInt () != 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}

			int msgType;
			do
			{
				msgType = ReceiveInt ();
				if (ReceiveInt () != 4)
				{
					netStream.Close ();
					netClient.Close ();
					netClient = null;
					amIFirst = false;
					currentPlayer = 0;
					startPosition = null;
					return false;
				}
			} while (msgType == 1);
			if (msgType != 0 || ReceiveInt () != 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}

			int side;
			int i = ReceiveInt ();
			if (i > 1 || i < 0 || ReceiveInt () != 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}
			// A received 0 gives side 1, a received 1 gives side 2.
			side = (i == 0) ? 1 : 2;

			i = ReceiveInt ();
			if (i > 1 || i < 0 || ReceiveInt () != 4 || ReceiveInt () != 6 || ReceiveInt () != 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}
			amIFirst = (i == 1);

			int height;
			i = ReceiveInt ();
			if (i < 0 || ReceiveInt () != 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}
			height = i;

			int width;
			i = ReceiveInt ();
			if (i < 0 || ReceiveInt () != 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}
			width = i;

			int maxColor;
			i = ReceiveInt ();
			// The int before the board must equal its byte size: for width 3 and height 2 that is
			// 24, and six ints follow.
			if (i < 0 || ReceiveInt () != 4 || ReceiveInt () != 2 || ReceiveInt () != width * height * 4)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}

			maxColor = i;

			if (maxColor > maxColors)
			{
				netStream.Close ();
				netClient.Close ();
				netClient = null;
				amIFirst = false;
				currentPlayer = 0;
				startPosition = null;
				return false;
			}
			
			int[,] board = new int[width, height];
			for (int y = 0; y < height; y ++)
			{
				for (int x = 0; x < width; x ++)
				{
					// Rows arrive top first and are stored flipped, so with height 2 the first row
					// lands at y index 1.
					board [x, height - 1 - y] = ReceiveInt ();
				}
			}

			if (serverVersion >= 2)
			{
				// Servers of version 2 or later get the int 3 once the board is read.
				SendInt (3);
			}

			victory = 0;
			aborted = false;
			// If this player moves first, the current player is its own side; otherwise it is the
			// one Position.NextTo returns for that side.
			currentPlayer = amIFirst ? side : Position.NextTo (side);
			this.startPosition = startPosition = new ColorBoard (board, maxColor, currentPlayer);
			return true;
		}

		public bool Aborted
		{
			get
			{
				return aborted;
			}
		}

		public int ServerVictory
		{
			get
			{
				return victory;
			}
		}

		/// <summary>
		/// Null until ReceiveMove has recorded a result.
		/// </summary>
		public int[] Score
		{
			get
			{
				if (victory !=0)
				{
					return new int[2] {score0, score1};
				}
				else
				{
					return null;
				}
			}
		}

		public string RemoteName
		{
			get
			{
				return remoteName;
			}
		}

		#region Utility stuff

		/// <summary>
		/// Little-endian: bytes 1, 2, 0, 0 give 1 + 2 * 256 = 513.
		/// </summary>
		private static int From4Bytes (byte[] array, int start)
		{
			return array[start] + 256 * array[start + 1] + 65536 * array[start + 2] + 16777216 * array[start + 3];
		}

		private static void To4Bytes (int val, byte[] array, int start)
		{
			array[start] = (byte) (val % 256);
			val /= 256;
			array[start + 1] = (byte) (val % 256);
			val /= 256;
			array[start + 2] = (byte) (val % 256);
			val /= 256;
			array[start + 3] = (byte) (val % 256);
		}

		private void SendInt (params int[] val)
		{
			byte[] buffer = new byte[val.Length * 4];
			for (int i = 0; i < val.Length; i ++)
			{
				To4Bytes (val[i], buffer, i * 4);
			}
			netStream.Write (buffer, 0, buffer.Length);
		}

		/// <summary>
		/// If the stream ends early the loop stops and the unread bytes stay zero, so a stream that
		/// ends before any byte yields 0, which StartGame's checks reject.
		/// </summary>
		private int ReceiveInt ()
		{
			byte[] buffer = new byte[4];
			int read = 0;
			while (read < 4)
			{
				int count = netStream.Read (buffer, read, 4 - read);
				if (count <= 0)
				{
					break;
				}
				read += count;
			}
			return From4Bytes (buffer, 0);
		}

		/// <summary>
		/// Reads one byte at a time up to a zero terminator and returns the ASCII text before it.
		/// Returns null if a read fails or the buffer fills first, so at most buffer.Length - 1
		/// characters fit.
		/// </summary>
		private string ReceiveString (byte[] buffer)
		{
			int j = 0;
			while (j < buffer.Length)
			{
				if (netStream.Read (buffer, j, 1) != 1)
				{
					return null;
				}
				if (buffer[j] == 0)
				{
					return new string (Encoding.ASCII.GetChars (buffer, 0, j));
				}
				j ++;
			}
			return null;
		}

		private void SendMove (int color)
		{
			SendInt (2, color);
		}

		/// <summary>
		/// Skips a leading int, then returns the message type. Type 3 stores the scores and result,
		/// and type 4 delivers a color. Type 7 reads the two player names and a list of discarded
		/// strings, then recurses to read the next message. Any other type sets aborted; a failed
		/// string or a SocketException also sets aborted and returns 0.
		/// </summary>
		private int ReceiveMove (out int color)
		{
			try
			{
				ReceiveInt ();
				int messageType = ReceiveInt ();
				if (messageType == 3)
				{
					ReceiveInt ();
					score0 = ReceiveInt ();
					ReceiveInt ();
					score1 = ReceiveInt ();
					victory = (score0 > score1) ? 1 : 2;
					aborted = false;
					color = 0;
				}
				else if (messageType == 4)
				{
					victory = 0;
					ReceiveInt ();
					color = ReceiveInt ();
					aborted = false;
				}
				else if (messageType == 7)
				{
					ReceiveInt ();
					ReceiveInt ();
					string[] players = new string[2];
					byte[] buffer = new byte[1005];
					for (int i = 0; i < 2; i ++)
					{
						ReceiveInt ();
						players[i] = ReceiveString (buffer);
						if (players[i] == null)
						{
							victory = 0;
							aborted = true;
							color = 0;
							return 0;
						}
					}
					ReceiveInt ();
					int length = ReceiveInt ();
					for (int i = 0; i < length; i ++)
					{
						ReceiveInt ();
						if (ReceiveString (buffer) == null)
						{
							victory = 0;
							aborted = true;
							color = 0;
							return 0;
						}
					}
					// The remote name is whichever name differs from the registered user name, or
					// players[0] if neither matches.
					remoteName = (players[0].Equals (userName)) ? players[1] : players[0];
					return ReceiveMove (out color);
				}
				else
				{
					victory = 0;
					aborted = true;
					color = 0;
				}
				return messageType;
			}
			catch (SocketException)
			{
				victory = 0;
				aborted = true;
				color = 0;
				return 0;
			}
		}
		#endregion

		#region IPlayer Members

		/// <summary>
		/// Unless pos is the start position, sends the color GetColor reports for Position.NextTo
		/// of the current player, then waits for the server. Only a type 4 message yields a new
		/// position. A result, an abort or an IOException from the stream yields null, leaving
		/// callers to check Aborted and ServerVictory.
		/// </summary>
		public Position Think (Position pos)
		{
			if (!(pos is ColorBoard))
			{
				throw new ArgumentException ("NetworkPlayer is only for ColorBoard's.", "pos");
			}
			if (!pos.Equals (startPosition)) // Suppress first move, this is in client's startPosition.
			{
				ColorBoard cb = pos as ColorBoard;
				SendMove (cb.GetColor (Position.NextTo (cb.CurrentPlayer)));
			}
			int color;
			Position next;
			try
			{
				int moveType = ReceiveMove (out color);
				switch (moveType)
				{
					case 4:
						next = pos.MakeMove (color);
						break;
					default:
						next = null;
						break;
				}
			}
			catch (SocketException)
			{
				aborted = true;
				next = null;
			}
			catch (IOException)
			{
				aborted = true;
				next = null;
			}

			return next;
		}


		#endregion

		public override string ToString()
		{
			// Servers below version 2 get a fixed label; later ones show the name read from a type
			// 7 message, which is null until one arrives.
			return (serverVersion < 2) ? "Remote player" : remoteName;
		}
	}
}
