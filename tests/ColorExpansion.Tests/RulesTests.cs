using System;
using Xunit;
using CalvaVan.AlphaBetter;
using CalvaVan.AlphaBetter.ColorExpansion;

namespace CalvaVan.AlphaBetter.ColorExpansion.Tests
{
	public class RulesTests
	{
		[Fact]
		public void Smoke()
		{
			ColorBoard b = new ColorBoard(new int[,] { { 0, 1 }, { 2, 0 } }, 3, 1);
			Assert.Equal(1, b.GetColor(1));
		}
	}
}
