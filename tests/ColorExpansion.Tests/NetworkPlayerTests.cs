using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using CalvaVan.AlphaBetter;
using CalvaVan.AlphaBetter.ColorExpansion;

namespace CalvaVan.AlphaBetter.ColorExpansion.Tests
{
	/// <summary>
	/// NetworkPlayer against a peer on the loopback that speaks as the game server does
	/// </summary>
	public class NetworkPlayerTests
	{
		private static void Send(NetworkStream stream, params int[] values)
		{
			foreach(int value in values)
				stream.Write(BitConverter.GetBytes(value), 0, 4);
		}

		private static int Receive(NetworkStream stream)
		{
			byte[] buffer = new byte[4];
			for(int read = 0; read < 4; )
				read += stream.Read(buffer, read, 4 - read);
			return BitConverter.ToInt32(buffer, 0);
		}

		/// <summary>
		/// Takes the next client's registration, as a server of version 2, and gives its name
		/// </summary>
		private static NetworkStream Accept(TcpListener listener, out string name)
		{
			NetworkStream stream = listener.AcceptTcpClient().GetStream();
			StringBuilder text = new StringBuilder();
			for(int b = stream.ReadByte(); b > 0; b = stream.ReadByte())
				text.Append((char)b);
			name = text.ToString();
			stream.WriteByte(2);
			stream.ReadByte();
			return stream;
		}

		/// <summary>
		/// Still waiting, then side 0 (the left player) that does not move first, on a 3 wide,
		/// 2 high board of 4 colours, the bottom row first
		/// </summary>
		private static void SendStart(NetworkStream stream)
		{
			Send(stream, 4, 1, 4, 0, 4, 4, 0, 4, 0, 4, 6, 4, 2, 4, 3, 4, 4, 4, 2, 24,
				0, 2, 3,
				2, 3, 1);
		}

		/// <summary>
		/// Registers the player as Bob and starts the game that SendStart sends
		/// </summary>
		private static ColorBoard Connect(NetworkPlayer player, TcpListener listener)
		{
			Assert.True(player.Register(new TcpClient("localhost", ((IPEndPoint)listener.LocalEndpoint).Port), "Bob"));
			bool amIFirst;
			int currentPlayer;
			ColorBoard start;
			Assert.True(player.StartGame(14, out amIFirst, out currentPlayer, out start));
			Assert.False(amIFirst);
			Assert.Equal(2, currentPlayer);
			return start;
		}

		[Fact]
		public void RegistersStartsAGameRelaysMovesAndReadsTheScore()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string name = null;
			int[] received = new int[3];
			Thread server = new Thread(delegate()
			{
				NetworkStream stream = Accept(listener, out name);
				SendStart(stream);
				received[0] = Receive(stream);
				Send(stream, 4, 7, 4, 2, 4);
				stream.Write(Encoding.ASCII.GetBytes("Bob\0"), 0, 4);
				Send(stream, 5);
				stream.Write(Encoding.ASCII.GetBytes("Peer\0"), 0, 5);
				Send(stream, 4, 0, 4, 4, 4, 3);
				received[1] = Receive(stream);
				received[2] = Receive(stream);
				Send(stream, 4, 3, 4, 4, 4, 2);
			});
			server.Start();

			NetworkPlayer player = new NetworkPlayer();
			ColorBoard start = Connect(player, listener);
			Assert.Equal(0, start.GetColor(1));
			Assert.Equal(1, start.GetColor(2));
			Assert.Equal(3, start.GetBoardAt(1, 0));

			// The remote player's first move comes in; nothing is sent for the start position.
			ColorBoard reply = (ColorBoard)player.Think(start);
			Assert.Equal(3, reply.GetColor(2));
			Assert.Equal("Peer", player.ToString());
			Assert.Null(player.Score);

			// The local move goes out; the server's score ends the game.
			Assert.Null(player.Think(reply.MakeMove(2)));
			server.Join();
			listener.Stop();
			Assert.Equal("Bob", name);
			Assert.Equal(new int[] { 3, 2, 2 }, received);
			Assert.Equal(1, player.ServerVictory);
			Assert.Equal(new int[] { 4, 2 }, player.Score);
			Assert.False(player.Aborted);
		}

		[Fact]
		public void AGameAfterAnAbortStartsUnaborted()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Thread server = new Thread(delegate()
			{
				string name;
				// The first game ends with the connection; the player registers again.
				NetworkStream stream = Accept(listener, out name);
				SendStart(stream);
				stream.Close();
				SendStart(Accept(listener, out name));
			});
			server.Start();

			NetworkPlayer player = new NetworkPlayer();
			Assert.Null(player.Think(Connect(player, listener)));
			Assert.True(player.Aborted);
			Connect(player, listener);
			server.Join();
			listener.Stop();
			Assert.False(player.Aborted);
		}
	}
}
