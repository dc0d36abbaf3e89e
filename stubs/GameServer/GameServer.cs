// Stand-in for the game server that remote players meet through. The real server is not to
// be had here; this small console program pairs the clients that connect on TCP port 206 and
// relays their moves in NetworkPlayer's wire format, playing each move on its own ColorBoard
// so that both ends agree on the moves and on the end of a game.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CalvaVan.AlphaBetter;
using CalvaVan.AlphaBetter.ColorExpansion;

namespace CalvaVan.AlphaBetter.ColorExpansion.Stubs
{
	/// <summary>
	/// Stand-in game server: two clients a match, one game after another on the same connections
	/// </summary>
	public class GameServer
	{
		const int DefaultPort = 206;
		const int Version = 2;
		const int Width = 15;
		const int Height = 15;
		const int Colors = 6;

		private TcpClient[] clients = new TcpClient[2];
		private string[] names = new string[2];

		static void Main(string[] args)
		{
			TcpListener listener = new TcpListener(IPAddress.Any, args.Length > 0 ? int.Parse(args[0]) : DefaultPort);
			listener.Start();
			Console.WriteLine("Waiting for players on port " + ((IPEndPoint)listener.LocalEndpoint).Port + ".");
			while(true)
			{
				GameServer match = new GameServer();
				for(int side = 0; side < 2; side++)
				{
					match.clients[side] = listener.AcceptTcpClient();
					match.names[side] = Register(match.clients[side].GetStream());
					Console.WriteLine(match.names[side] + " registered.");
					// A waiting player whose connection has closed is not paired: the newcomer waits in its place.
					if(side == 1 && match.clients[0].Client.Poll(0, SelectMode.SelectRead) && match.clients[0].Available == 0)
					{
						match.clients[0].Close();
						match.clients[0] = match.clients[1];
						match.names[0] = match.names[1];
						side = 0;
					}
				}
				new Thread(new ThreadStart(match.Play)).Start();
			}
		}

		#region Wire format

		/// <summary>
		/// Reads the client's name, ending in a 0 byte, and answers the server's version
		/// </summary>
		private static string Register(NetworkStream stream)
		{
			MemoryStream name = new MemoryStream();
			for(int b = stream.ReadByte(); b > 0; b = stream.ReadByte())
				name.WriteByte((byte)b);
			stream.WriteByte(Version);
			stream.ReadByte();
			return Encoding.ASCII.GetString(name.ToArray());
		}

		private static void Send(NetworkStream stream, params int[] values)
		{
			foreach(int value in values)
				stream.Write(BitConverter.GetBytes(value), 0, 4);
		}

		private static void SendString(NetworkStream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
			Send(stream, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		private static int Receive(NetworkStream stream)
		{
			byte[] buffer = new byte[4];
			for(int read = 0; read < 4; )
			{
				int count = stream.Read(buffer, read, 4 - read);
				if(count <= 0)
					throw new EndOfStreamException();
				read += count;
			}
			return BitConverter.ToInt32(buffer, 0);
		}

		#endregion

		/// <summary>
		/// Sends each side the start of a game: its side, whether it moves first, and the board,
		/// the bottom row first; then both names
		/// </summary>
		private void Start(ColorBoard board)
		{
			for(int side = 0; side < 2; side++)
			{
				NetworkStream stream = clients[side].GetStream();
				Send(stream, 4, 0, 4, 4, side, 4, board.CurrentPlayer == side + 1 ? 1 : 0,
					4, 6, 4, Height, 4, Width, 4, Colors, 4, 2, Width * Height * 4);
				for(int y = Height - 1; y >= 0; y--)
					for(int x = 0; x < Width; x++)
						Send(stream, board.GetBoardAt(x, y));
				Send(stream, 4, 7, 4, 2);
				SendString(stream, names[0]);
				SendString(stream, names[1]);
				Send(stream, 4, 0);
			}
		}

		/// <summary>
		/// Plays games until a client leaves or breaks the rules, then closes both connections
		/// </summary>
		private void Play()
		{
			try
			{
				for(int game = 0; ; game++)
				{
					ColorBoard board = new ColorBoard(new Size(Width, Height), Colors, 1 + game % 2);
					Start(board);
					while(board.Victory() == 0)
					{
						ArrayList readable = new ArrayList(new Socket[] { clients[0].Client, clients[1].Client });
						Socket.Select(readable, null, null, -1);
						foreach(Socket socket in readable)
						{
							int side = socket == clients[0].Client ? 0 : 1;
							NetworkStream stream = clients[side].GetStream();
							int message = Receive(stream);
							if(message == 3)
								continue; // start acknowledged
							if(message != 2 || side != board.CurrentPlayer - 1)
								throw new InvalidDataException(names[side] + " sent " + message + " out of turn.");
							int color = Receive(stream);
							board = board.MakeMove(color) as ColorBoard;
							if(board == null)
								throw new InvalidDataException(names[side] + " made an incorrect move.");
							Send(clients[1 - side].GetStream(), 4, 4, 4, color);
							if(board.Victory() != 0)
								Send(stream, 4, 3, 4, board.GetCellCount(1), 4, board.GetCellCount(2));
						}
					}
					Console.WriteLine(names[0] + " against " + names[1] + ": " + board.GetCellCount(1) + "/" + board.GetCellCount(2));
				}
			}
			catch(Exception exc)
			{
				Console.WriteLine("Match of " + names[0] + " and " + names[1] + " ended: " + exc.Message);
			}
			clients[0].Close();
			clients[1].Close();
		}
	}
}
