using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// A player that thinks through a function, such as the user interface's
	/// </summary>
	public class DelegatePlayer : IPlayer
	{
		private ThinkFunction think;
		private string name;

		public DelegatePlayer(ThinkFunction think, string name)
		{
			this.think = think;
			this.name = name;
		}

		#region IPlayer Members

		public Position Think(Position pos)
		{
			return think(pos);
		}

		#endregion

		public override string ToString()
		{
			return name;
		}
	}
}
