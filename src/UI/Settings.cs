/*
 * A modal options dialog that sets each of two players to a local user, a Minimax computer player
 * with a thinking depth, or a network player, and also sets board width, height, colour count and
 * continuous play. The constructor fills the controls from the players array and board it
 * receives. After the dialog closes, the caller reads the results through Player, Generator,
 * ContiniousPlay, Server and PlayerName. OK writes new player objects into the caller's own array,
 * while Cancel leaves the array and all fields as they were passed in. The CheckedChanged handlers
 * show the depth or remote boxes only for the selected mode, disable the field group while either
 * side is remote, and stop both sides from being remote at once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CalvaVan.AlphaBetter;

namespace CalvaVan.AlphaBetter.ColorExpansion.UI
{
	#region Documentation
	/// <summary>
	/// Settings dialog class.
	/// </summary>
	#endregion

	public class Settings : System.Windows.Forms.Form
	{
		#region Controls
		private System.Windows.Forms.GroupBox    groupBoxFieldParameters; //field size and numer of colours box
		private System.Windows.Forms.Label       labelWidth;
		private System.Windows.Forms.Label       labelHeight;
		private System.Windows.Forms.Label       labelColors;
		private System.Windows.Forms.NumericUpDown    numericUpDownWidth;
		private System.Windows.Forms.NumericUpDown    numericUpDownHeight;
		private System.Windows.Forms.NumericUpDown    numericUpDownColors;
		private System.Windows.Forms.Button      buttonCancel;
		private System.Windows.Forms.Button      buttonOK;
		private System.Windows.Forms.CheckBox    checkBoxContiniousPlay;
		private System.Windows.Forms.RadioButton radioButtonUser1; //player 1 parameters
		private System.Windows.Forms.RadioButton radioButtonComputer1;
		private System.Windows.Forms.NumericUpDown    numericUpDownDepth1;
		private System.Windows.Forms.RadioButton radioButtonServer1;
		private System.Windows.Forms.TextBox     textBoxServer1;
		private System.Windows.Forms.TextBox     textBoxPlayerName1;
		private System.Windows.Forms.NumericUpDown    numericUpDownDepth2; //player 2 parameters
		private System.Windows.Forms.TextBox     textBoxServer2;
		private System.Windows.Forms.TextBox     textBoxPlayerName2;
		private System.Windows.Forms.RadioButton radioButtonServer2;
		private System.Windows.Forms.RadioButton radioButtonComputer2;
		private System.Windows.Forms.RadioButton radioButtonUser2;
		private System.Windows.Forms.Label       labelAt1;
		private System.Windows.Forms.Label       labelDepth1;
		private System.Windows.Forms.Label       labelAt2;
		private System.Windows.Forms.Label       labelDepth2;
		private System.Windows.Forms.GroupBox    groupBoxPlayer1;
		private System.Windows.Forms.GroupBox    groupBoxPlayer2;
		#endregion

		#region Fields
		/// <summary>
		/// The board passed in, replaced by a freshly built one only when OK is clicked.
		/// </summary>
		private ColorBoard generator;
		private bool continiousPlay;
		private ThinkFunction mainFormThink;
		/// <summary>
		/// The caller's array itself, so OK's assignments change the caller's players directly.
		/// </summary>
		private IPlayer[] players;
		private string userName;
		private string server;
		#endregion

		#region Resulting data
		/// <summary>
		/// Players property - player 1 or 2.
		/// </summary>
		public IPlayer Player(int number)
		{
			// Player 1 maps to index 0 (left box) and player 2 to index 1 (right box).
			if(number != 1 && number != 2)
				throw new ArgumentOutOfRangeException("number", number, "No such player.");
			return players[number - 1];
		}

		/// <summary>
		/// Generator property.
		/// </summary>
		public ColorBoard Generator
		{
			get
			{
				return generator;
			}
		}

		/// <summary>
		/// Continious play property.
		/// </summary>
		public bool ContiniousPlay
		{
			get
			{
				return continiousPlay;
			}
		}

		/// <summary>
		/// Server property.
		/// </summary>
		public string Server
		{
			get
			{
				return server;
			}
		}
		
		/// <summary>
		/// Player name property.
		/// </summary>
		public string PlayerName
		{
			get
			{
				return userName;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// players needs at least two elements. Setting a spinner's Value outside its range throws,
		/// so generator.Colors must lie between 3 and maxColors, and the board's width and height
		/// between 2 and 50.
		/// </summary>
		public Settings(IPlayer[] players, ColorBoard generator, int maxColors, bool mirrorBoard, bool continiousPlay, string userName, string server, ThinkFunction mainFormThink)
			: base()
		{
			InitializeComponent();
			//controls state/values
			this.players = players;
			this.generator = generator;
			radioButtonUser1.Checked = players[0] is DelegatePlayer;
			// If only one side is Minimax, its depth is copied to the other spinner. For example,
			// a left depth of 4 with a human on the right shows 4 in both, so switching the right
			// side to Computer starts at 4.
			if(players[0] is Minimax)
			{
				radioButtonComputer1.Checked = true;
				numericUpDownDepth1.Value = ((Minimax)players[0]).Depth;
				if(!(players[1] is Minimax))
					numericUpDownDepth2.Value = numericUpDownDepth1.Value;
			}
			radioButtonServer1.Checked = players[0] is NetworkPlayer;
			radioButtonUser2.Checked = players[1] is DelegatePlayer;
			if(players[1] is Minimax)
			{
				radioButtonComputer2.Checked = true;
				numericUpDownDepth2.Value = ((Minimax)players[1]).Depth;
				if(!(players[0] is Minimax))
					numericUpDownDepth1.Value = numericUpDownDepth2.Value;
			}
			radioButtonServer2.Checked = players[1] is NetworkPlayer;
			// A RadioButton raises CheckedChanged only when its state changes, so visibility and
			// enabling are set here explicitly for the buttons that raised no event.
			groupBoxFieldParameters.Enabled = !radioButtonServer1.Checked && !radioButtonServer2.Checked;
			labelDepth1.Visible = numericUpDownDepth1.Visible = radioButtonComputer1.Checked;
			textBoxPlayerName1.Visible = labelAt1.Visible = textBoxServer1.Visible = radioButtonServer1.Checked;
			labelDepth2.Visible = numericUpDownDepth2.Visible = radioButtonComputer2.Checked;
			textBoxPlayerName2.Visible = labelAt2.Visible = textBoxServer2.Visible = radioButtonServer2.Checked;
			// The same name and server go into both sides' boxes, which matches the mirroring done
			// by the TextChanged handlers.
			this.userName = textBoxPlayerName1.Text = textBoxPlayerName2.Text = userName;
			this.server = textBoxServer1.Text = textBoxServer2.Text = server;
			// Maximum is raised or lowered before Value is set, so a colour count above the
			// designer's maximum of 9 can be accepted.
			numericUpDownColors.Maximum = maxColors;
			numericUpDownColors.Value = generator.Colors;
			numericUpDownWidth.Value = generator.Size.Width;
			numericUpDownHeight.Value = generator.Size.Height;
			this.continiousPlay = checkBoxContiniousPlay.Checked = continiousPlay;
			this.mainFormThink = mainFormThink;
		}
		#endregion
	
		#region Resources
		private System.ComponentModel.Container components = null;
		#endregion

		#region Control handling
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. Each decimal array is lo, mid, hi, flags, so {20,0,0,0} is 20: depths
		/// run 1 to 20, width and height 2 to 50, colours 3 to 9.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Settings));
			this.groupBoxPlayer1 = new System.Windows.Forms.GroupBox();
			this.labelAt1 = new System.Windows.Forms.Label();
			this.textBoxServer1 = new System.Windows.Forms.TextBox();
			this.textBoxPlayerName1 = new System.Windows.Forms.TextBox();
			this.radioButtonServer1 = new System.Windows.Forms.RadioButton();
			this.numericUpDownDepth1 = new System.Windows.Forms.NumericUpDown();
			this.labelDepth1 = new System.Windows.Forms.Label();
			this.radioButtonComputer1 = new System.Windows.Forms.RadioButton();
			this.radioButtonUser1 = new System.Windows.Forms.RadioButton();
			this.groupBoxFieldParameters = new System.Windows.Forms.GroupBox();
			this.numericUpDownColors = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownHeight = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
			this.labelColors = new System.Windows.Forms.Label();
			this.labelHeight = new System.Windows.Forms.Label();
			this.labelWidth = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkBoxContiniousPlay = new System.Windows.Forms.CheckBox();
			this.groupBoxPlayer2 = new System.Windows.Forms.GroupBox();
			this.labelAt2 = new System.Windows.Forms.Label();
			this.textBoxServer2 = new System.Windows.Forms.TextBox();
			this.textBoxPlayerName2 = new System.Windows.Forms.TextBox();
			this.radioButtonServer2 = new System.Windows.Forms.RadioButton();
			this.numericUpDownDepth2 = new System.Windows.Forms.NumericUpDown();
			this.labelDepth2 = new System.Windows.Forms.Label();
			this.radioButtonComputer2 = new System.Windows.Forms.RadioButton();
			this.radioButtonUser2 = new System.Windows.Forms.RadioButton();
			this.groupBoxPlayer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDepth1)).BeginInit();
			this.groupBoxFieldParameters.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownColors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).BeginInit();
			this.groupBoxPlayer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDepth2)).BeginInit();
			this.SuspendLayout();
			this.groupBoxPlayer1.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.labelAt1,
																						  this.textBoxServer1,
																						  this.textBoxPlayerName1,
																						  this.radioButtonServer1,
																						  this.numericUpDownDepth1,
																						  this.labelDepth1,
																						  this.radioButtonComputer1,
																						  this.radioButtonUser1});
			this.groupBoxPlayer1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBoxPlayer1.Location = new System.Drawing.Point(16, 16);
			this.groupBoxPlayer1.Name = "groupBoxPlayer1";
			this.groupBoxPlayer1.Size = new System.Drawing.Size(224, 144);
			this.groupBoxPlayer1.TabIndex = 5;
			this.groupBoxPlayer1.TabStop = false;
			this.groupBoxPlayer1.Text = "Left player";
			this.labelAt1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelAt1.Location = new System.Drawing.Point(146, 114);
			this.labelAt1.Name = "labelAt1";
			this.labelAt1.Size = new System.Drawing.Size(16, 16);
			this.labelAt1.TabIndex = 23;
			this.labelAt1.Text = "@";
			this.textBoxServer1.Location = new System.Drawing.Point(160, 112);
			this.textBoxServer1.Name = "textBoxServer1";
			this.textBoxServer1.Size = new System.Drawing.Size(56, 20);
			this.textBoxServer1.TabIndex = 21;
			this.textBoxServer1.Text = "localhost";
			this.textBoxServer1.TextChanged += new System.EventHandler(this.textBoxServer1_TextChanged);
			this.textBoxPlayerName1.Location = new System.Drawing.Point(32, 112);
			this.textBoxPlayerName1.Name = "textBoxPlayerName1";
			this.textBoxPlayerName1.Size = new System.Drawing.Size(112, 20);
			this.textBoxPlayerName1.TabIndex = 20;
			this.textBoxPlayerName1.Text = "";
			this.textBoxPlayerName1.TextChanged += new System.EventHandler(this.textBoxPlayerName1_TextChanged);
			this.radioButtonServer1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonServer1.Location = new System.Drawing.Point(16, 88);
			this.radioButtonServer1.Name = "radioButtonServer1";
			this.radioButtonServer1.Size = new System.Drawing.Size(144, 16);
			this.radioButtonServer1.TabIndex = 6;
			this.radioButtonServer1.Text = "Remote player";
			this.radioButtonServer1.CheckedChanged += new System.EventHandler(this.radioButtonServer1_CheckedChanged);
			this.numericUpDownDepth1.Location = new System.Drawing.Point(112, 64);
			this.numericUpDownDepth1.Maximum = new System.Decimal(new int[] {
																				 20,
																				 0,
																				 0,
																				 0});
			this.numericUpDownDepth1.Minimum = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 0});
			this.numericUpDownDepth1.Name = "numericUpDownDepth1";
			this.numericUpDownDepth1.Size = new System.Drawing.Size(44, 20);
			this.numericUpDownDepth1.TabIndex = 5;
			this.numericUpDownDepth1.Value = new System.Decimal(new int[] {
																			  1,
																			  0,
																			  0,
																			  0});
			this.labelDepth1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelDepth1.Location = new System.Drawing.Point(32, 64);
			this.labelDepth1.Name = "labelDepth1";
			this.labelDepth1.Size = new System.Drawing.Size(80, 20);
			this.labelDepth1.TabIndex = 4;
			this.labelDepth1.Text = "Thinking depth";
			this.radioButtonComputer1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonComputer1.Location = new System.Drawing.Point(16, 40);
			this.radioButtonComputer1.Name = "radioButtonComputer1";
			this.radioButtonComputer1.Size = new System.Drawing.Size(144, 16);
			this.radioButtonComputer1.TabIndex = 1;
			this.radioButtonComputer1.Text = "Computer";
			this.radioButtonComputer1.CheckedChanged += new System.EventHandler(this.radioButtonComputer1_CheckedChanged);
			this.radioButtonUser1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonUser1.Location = new System.Drawing.Point(16, 16);
			this.radioButtonUser1.Name = "radioButtonUser1";
			this.radioButtonUser1.Size = new System.Drawing.Size(144, 16);
			this.radioButtonUser1.TabIndex = 0;
			this.radioButtonUser1.Text = "User";
			this.groupBoxFieldParameters.Controls.AddRange(new System.Windows.Forms.Control[] {
																								  this.numericUpDownColors,
																								  this.numericUpDownHeight,
																								  this.numericUpDownWidth,
																								  this.labelColors,
																								  this.labelHeight,
																								  this.labelWidth});
			this.groupBoxFieldParameters.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBoxFieldParameters.Location = new System.Drawing.Point(256, 16);
			this.groupBoxFieldParameters.Name = "groupBoxFieldParameters";
			this.groupBoxFieldParameters.Size = new System.Drawing.Size(176, 96);
			this.groupBoxFieldParameters.TabIndex = 6;
			this.groupBoxFieldParameters.TabStop = false;
			this.groupBoxFieldParameters.Text = "Field";
			this.numericUpDownColors.Location = new System.Drawing.Point(88, 64);
			this.numericUpDownColors.Maximum = new System.Decimal(new int[] {
																				9,
																				0,
																				0,
																				0});
			this.numericUpDownColors.Minimum = new System.Decimal(new int[] {
																				3,
																				0,
																				0,
																				0});
			this.numericUpDownColors.Name = "numericUpDownColors";
			this.numericUpDownColors.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownColors.TabIndex = 5;
			this.numericUpDownColors.Value = new System.Decimal(new int[] {
																			  3,
																			  0,
																			  0,
																			  0});
			this.numericUpDownHeight.Location = new System.Drawing.Point(88, 40);
			this.numericUpDownHeight.Maximum = new System.Decimal(new int[] {
																				50,
																				0,
																				0,
																				0});
			this.numericUpDownHeight.Minimum = new System.Decimal(new int[] {
																				2,
																				0,
																				0,
																				0});
			this.numericUpDownHeight.Name = "numericUpDownHeight";
			this.numericUpDownHeight.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownHeight.TabIndex = 4;
			this.numericUpDownHeight.Value = new System.Decimal(new int[] {
																			  3,
																			  0,
																			  0,
																			  0});
			this.numericUpDownWidth.Location = new System.Drawing.Point(88, 16);
			this.numericUpDownWidth.Maximum = new System.Decimal(new int[] {
																			   50,
																			   0,
																			   0,
																			   0});
			this.numericUpDownWidth.Minimum = new System.Decimal(new int[] {
																			   2,
																			   0,
																			   0,
																			   0});
			this.numericUpDownWidth.Name = "numericUpDownWidth";
			this.numericUpDownWidth.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownWidth.TabIndex = 3;
			this.numericUpDownWidth.Value = new System.Decimal(new int[] {
																			 3,
																			 0,
																			 0,
																			 0});
			this.labelColors.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelColors.Location = new System.Drawing.Point(8, 64);
			this.labelColors.Name = "labelColors";
			this.labelColors.Size = new System.Drawing.Size(64, 16);
			this.labelColors.TabIndex = 2;
			this.labelColors.Text = "Colors";
			this.labelHeight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelHeight.Location = new System.Drawing.Point(8, 40);
			this.labelHeight.Name = "labelHeight";
			this.labelHeight.Size = new System.Drawing.Size(64, 16);
			this.labelHeight.TabIndex = 1;
			this.labelHeight.Text = "Height";
			this.labelWidth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelWidth.Location = new System.Drawing.Point(8, 16);
			this.labelWidth.Name = "labelWidth";
			this.labelWidth.Size = new System.Drawing.Size(64, 16);
			this.labelWidth.TabIndex = 0;
			this.labelWidth.Text = "Width";
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.Location = new System.Drawing.Point(344, 296);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(72, 24);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.Location = new System.Drawing.Point(256, 296);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(72, 24);
			this.buttonOK.TabIndex = 7;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.checkBoxContiniousPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxContiniousPlay.Location = new System.Drawing.Point(264, 128);
			this.checkBoxContiniousPlay.Name = "checkBoxContiniousPlay";
			this.checkBoxContiniousPlay.Size = new System.Drawing.Size(120, 16);
			this.checkBoxContiniousPlay.TabIndex = 8;
			this.checkBoxContiniousPlay.Text = "Continious play";
			this.groupBoxPlayer2.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.labelAt2,
																						  this.textBoxServer2,
																						  this.textBoxPlayerName2,
																						  this.radioButtonServer2,
																						  this.numericUpDownDepth2,
																						  this.labelDepth2,
																						  this.radioButtonComputer2,
																						  this.radioButtonUser2});
			this.groupBoxPlayer2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBoxPlayer2.Location = new System.Drawing.Point(16, 176);
			this.groupBoxPlayer2.Name = "groupBoxPlayer2";
			this.groupBoxPlayer2.Size = new System.Drawing.Size(224, 144);
			this.groupBoxPlayer2.TabIndex = 9;
			this.groupBoxPlayer2.TabStop = false;
			this.groupBoxPlayer2.Text = "Right player";
			this.labelAt2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelAt2.Location = new System.Drawing.Point(146, 114);
			this.labelAt2.Name = "labelAt2";
			this.labelAt2.Size = new System.Drawing.Size(16, 16);
			this.labelAt2.TabIndex = 23;
			this.labelAt2.Text = "@";
			this.textBoxServer2.Location = new System.Drawing.Point(160, 112);
			this.textBoxServer2.Name = "textBoxServer2";
			this.textBoxServer2.Size = new System.Drawing.Size(56, 20);
			this.textBoxServer2.TabIndex = 21;
			this.textBoxServer2.Text = "localhost";
			this.textBoxServer2.TextChanged += new System.EventHandler(this.textBoxServer2_TextChanged);
			this.textBoxPlayerName2.Location = new System.Drawing.Point(32, 112);
			this.textBoxPlayerName2.Name = "textBoxPlayerName2";
			this.textBoxPlayerName2.Size = new System.Drawing.Size(112, 20);
			this.textBoxPlayerName2.TabIndex = 20;
			this.textBoxPlayerName2.Text = "";
			this.textBoxPlayerName2.TextChanged += new System.EventHandler(this.textBoxPlayerName2_TextChanged);
			this.radioButtonServer2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonServer2.Location = new System.Drawing.Point(16, 88);
			this.radioButtonServer2.Name = "radioButtonServer2";
			this.radioButtonServer2.Size = new System.Drawing.Size(144, 16);
			this.radioButtonServer2.TabIndex = 6;
			this.radioButtonServer2.Text = "Remote player";
			this.radioButtonServer2.CheckedChanged += new System.EventHandler(this.radioButtonServer2_CheckedChanged);
			this.numericUpDownDepth2.Location = new System.Drawing.Point(112, 64);
			this.numericUpDownDepth2.Maximum = new System.Decimal(new int[] {
																				 20,
																				 0,
																				 0,
																				 0});
			this.numericUpDownDepth2.Minimum = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 0});
			this.numericUpDownDepth2.Name = "numericUpDownDepth2";
			this.numericUpDownDepth2.Size = new System.Drawing.Size(44, 20);
			this.numericUpDownDepth2.TabIndex = 5;
			this.numericUpDownDepth2.Value = new System.Decimal(new int[] {
																			  1,
																			  0,
																			  0,
																			  0});
			this.labelDepth2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelDepth2.Location = new System.Drawing.Point(32, 64);
			this.labelDepth2.Name = "labelDepth2";
			this.labelDepth2.Size = new System.Drawing.Size(80, 20);
			this.labelDepth2.TabIndex = 4;
			this.labelDepth2.Text = "Thinking depth";
			this.radioButtonComputer2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonComputer2.Location = new System.Drawing.Point(16, 40);
			this.radioButtonComputer2.Name = "radioButtonComputer2";
			this.radioButtonComputer2.Size = new System.Drawing.Size(144, 16);
			this.radioButtonComputer2.TabIndex = 1;
			this.radioButtonComputer2.Text = "Computer";
			this.radioButtonComputer2.CheckedChanged += new System.EventHandler(this.radioButtonComputer2_CheckedChanged);
			this.radioButtonUser2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonUser2.Location = new System.Drawing.Point(16, 16);
			this.radioButtonUser2.Name = "radioButtonUser2";
			this.radioButtonUser2.Size = new System.Drawing.Size(144, 16);
			this.radioButtonUser2.TabIndex = 0;
			this.radioButtonUser2.Text = "User";
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(442, 336);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBoxPlayer2,
																		  this.checkBoxContiniousPlay,
																		  this.buttonOK,
																		  this.groupBoxFieldParameters,
																		  this.groupBoxPlayer1,
																		  this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Options";
			this.groupBoxPlayer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDepth1)).EndInit();
			this.groupBoxFieldParameters.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownColors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).EndInit();
			this.groupBoxPlayer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDepth2)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Each side gets a new player object even when its mode did not change. Name and server
		/// are read only from the left boxes, which the mirroring handlers keep equal to the right
		/// boxes while either pair is shown.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if(radioButtonUser1.Checked)
				players[0] = new DelegatePlayer(mainFormThink, "Human");
			if(radioButtonComputer1.Checked)
				players[0] = new Minimax((int)numericUpDownDepth1.Value);
			if(radioButtonServer1.Checked)
				players[0] = new NetworkPlayer();
			if(radioButtonUser2.Checked)
				players[1] = new DelegatePlayer(mainFormThink, "Human");
			if(radioButtonComputer2.Checked)
				players[1] = new Minimax((int)numericUpDownDepth2.Value);
			if(radioButtonServer2.Checked)
				players[1] = new NetworkPlayer();
			userName = textBoxPlayerName1.Text;
			server = textBoxServer1.Text;
			Size size = new Size((int)numericUpDownWidth.Value, (int)numericUpDownHeight.Value);
			// The board is rebuilt from the spinners whether or not they changed.
			generator = new ColorBoard(size, (int)numericUpDownColors.Value, 1);
			continiousPlay = checkBoxContiniousPlay.Checked;
			DialogResult = DialogResult.OK;
			Close();
		}
		
		/// <summary>
		/// buttonCancel is also the form's CancelButton, so Escape takes this same path.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void radioButtonComputer1_CheckedChanged(object sender, System.EventArgs e)
		{
			labelDepth1.Visible = numericUpDownDepth1.Visible = radioButtonComputer1.Checked;
		}

		/// <summary>
		/// If this makes both sides remote, the right side is forced back to User. That fires
		/// radioButtonServer2_CheckedChanged, which hides the right remote boxes; the field group
		/// stays disabled because the left side is still remote.
		/// </summary>
		private void radioButtonServer1_CheckedChanged(object sender, System.EventArgs e)
		{
			textBoxPlayerName1.Visible = labelAt1.Visible = textBoxServer1.Visible = radioButtonServer1.Checked;
			groupBoxFieldParameters.Enabled = !radioButtonServer1.Checked && !radioButtonServer2.Checked;
			if(radioButtonServer1.Checked && radioButtonServer2.Checked)
				radioButtonUser2.Checked = true;
		}

		private void radioButtonComputer2_CheckedChanged(object sender, System.EventArgs e)
		{
			labelDepth2.Visible = numericUpDownDepth2.Visible = radioButtonComputer2.Checked;
		}

		/// <summary>
		/// Mirror of the left handler: if both sides become remote, the left side is forced back to
		/// User.
		/// </summary>
		private void radioButtonServer2_CheckedChanged(object sender, System.EventArgs e)
		{
			textBoxPlayerName2.Visible = labelAt2.Visible = textBoxServer2.Visible = radioButtonServer2.Checked;
			groupBoxFieldParameters.Enabled = !radioButtonServer1.Checked && !radioButtonServer2.Checked;
			if(radioButtonServer1.Checked && radioButtonServer2.Checked)
				radioButtonUser1.Checked = true;
		}

		/// <summary>
		/// Copies only while this box is visible, so a hidden box never overwrites the other side's
		/// name.
		/// </summary>
		private void textBoxPlayerName1_TextChanged(object sender, System.EventArgs e)
		{
			if(textBoxPlayerName1.Visible)
				textBoxPlayerName2.Text = textBoxPlayerName1.Text;
		}

		/// <summary>
		/// Like the name box, the server text is mirrored only while this box is shown.
		/// </summary>
		private void textBoxServer1_TextChanged(object sender, System.EventArgs e)
		{
			if(textBoxServer1.Visible)
				textBoxServer2.Text = textBoxServer1.Text;
		}

		private void textBoxPlayerName2_TextChanged(object sender, System.EventArgs e)
		{
			if(textBoxPlayerName2.Visible)
				textBoxPlayerName1.Text = textBoxPlayerName2.Text;
		}

		private void textBoxServer2_TextChanged(object sender, System.EventArgs e)
		{
			if(textBoxServer2.Visible)
				textBoxServer1.Text = textBoxServer2.Text;
		}
		#endregion
	}
}
