namespace ComponentPro.Samples
{
	partial class MyMainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MyMainForm ) );
			this.dataGrid = new System.Windows.Forms.DataGrid( );
			( (System.ComponentModel.ISupportInitialize)( this.dataGrid ) ).BeginInit( );
			this.SuspendLayout( );
			// 
			// dataGrid
			// 
			this.dataGrid.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.dataGrid.CaptionBackColor = System.Drawing.SystemColors.ButtonFace;
			this.dataGrid.DataMember = "";
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Location = new System.Drawing.Point( 12, 77 );
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.Size = new System.Drawing.Size( 495, 179 );
			this.dataGrid.TabIndex = 25;
			// 
			// MyMainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 521, 319 );
			this.Controls.Add( this.dataGrid );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MyMainForm";
			this.Text = "Demo";
			( (System.ComponentModel.ISupportInitialize)( this.dataGrid ) ).EndInit( );
			this.ResumeLayout( false );

		}

		#endregion

		private System.Windows.Forms.DataGrid dataGrid;
	}
}
