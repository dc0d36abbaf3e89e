using System;

namespace CalvaVan.AlphaBetter
{
	/// <summary>
	/// A function that chooses a move, as a DelegatePlayer thinks
	/// </summary>
	public delegate Position ThinkFunction(Position pos);
}
