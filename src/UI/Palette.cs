/*
 * Shows the game colors as equal horizontal stripes in a small tool window placed 10 pixels right
 * of the main form and aligned with its top. Painting and hit testing split the client area by the
 * same rule. A click on a stripe therefore passes that stripe's index to mainForm.MakeMove, and
 * hovering shows the No cursor over colors either player already holds. Closing is cancelled and
 * handed back to the main form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVan.AlphaBetter.ColorExpansion.UI
{
	/// <summary>
	/// Summary description for Palette.
	/// </summary>
	public class Palette : System.Windows.Forms.Form
	{
		private MainForm mainForm;
		private Color[] colors;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Palette (MainForm mainForm, Color[] colors)
		{
			InitializeComponent ();

			this.mainForm = mainForm;
			this.colors = colors;
			// GetUpperBound(0) is Length - 1, so 7 colors and height 342 give width 57.
			Width = Height / colors.GetUpperBound (0);
			Left = mainForm.Left + mainForm.Width + 10;
			Top = mainForm.Top;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new  System.Drawing.Size (5, 13);
			this.ClientSize = new System.Drawing.Size(64, 342);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Palette";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Palette";
			this.Resize += new System.EventHandler (Palette_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler (Palette_Closing);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler (Palette_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler (Palette_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(Palette_MouseMove);
		}

		/// <summary>
		/// Divides the visible height by the color count: 342 pixels and 6 colors give 57 per
		/// stripe, so y 120 maps to index 2.
		/// </summary>
		private int MouseToField (int mouseY)
		{
			Graphics g = CreateGraphics ();
			RectangleF boardArea = g.VisibleClipBounds;
			g.Dispose ();
			boardArea.Height /= colors.Length;
			return (int) ((mouseY - boardArea.Top) / boardArea.Height);
		}

		private void Palette_MouseUp (object sender, MouseEventArgs e)
		{
			mainForm.MakeMove (MouseToField (e.Y));
		}
    
		private void Palette_MouseMove(object sender, MouseEventArgs e)
		{
			ColorBoard b = mainForm.game.Position as ColorBoard;
			int move = MouseToField (e.Y);
			// A color counts as playable only when neither player 1 nor player 2 currently holds
			// it.
			bool legalMove = (move != b.GetColor (1)) && (move != b.GetColor (2));
			this.Cursor = (legalMove) ? Cursors.Arrow : Cursors.No;
		}

		private void Palette_Paint (object sender, PaintEventArgs e)
		{
			RectangleF boardArea = e.Graphics.VisibleClipBounds;
			boardArea.Height /= colors.Length;
			Brush brush = null;
			for (int i = 0; i < colors.Length; i ++)
			{
				brush = new SolidBrush (colors[i]);
				// Stripe i starts at i times the stripe height, the same split MouseToField uses,
				// so the drawn stripe and the clicked index agree.
				e.Graphics.FillRectangle (brush, boardArea.Left, i * boardArea.Height + boardArea.Top, boardArea.Width, boardArea.Height);
				brush.Dispose ();
			}
		}

		private void Palette_Resize (object sender, EventArgs e)
		{
			// Repaints so the stripes are recomputed for the new size.
			Invalidate ();
		}

		private void Palette_Closing (object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			// The palette is disposed after its Closing event has run, not inside it.
			mainForm.BeginInvoke (new MethodInvoker (mainForm.ShowHidePalette));
		}
	}
}
