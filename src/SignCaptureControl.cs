/*
 * Wraps an ActiveX signature pad control in a user control that the host drives through
 * StartCapture, ClearSignature and GetSignatureImage. SaveImage copies the capture time, the
 * tablet bounds and the raw signature data into public fields. It then resets the tablet state and
 * renders a fixed-size bitmap into SignImage. The handlers that save and load the signature string
 * and sig file each set compression and encryption modes and feed EncryptionKeyData through the
 * AutoKey start, data and finish calls before touching the signature. The string form lives only
 * in a private field between its save and its load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
namespace SigPlusCaptureControl
{
	/// <summary>
	/// User control that captures a signature from a signature pad.
	/// </summary>
	public class SignCaptureControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Tablet bounds copied from the pad by SaveImage; they stay zero until an image is
		/// rendered.
		/// </summary>
		public int SignStartX = 0;
		public int SignStartY = 0;
		public int SignStopX = 0;
		public int SignStopY = 0;
		/// <summary>
		/// Filled by GetSigData in SaveImage, which overwrites it on every call.
		/// </summary>
		public string SignData =  "";
		private System.Windows.Forms.Button btnSign;
		private System.Windows.Forms.Button btnClear;
		/// <summary>
		/// Set by Save SigString and read back by Load SigString; null until a save has run.
		/// </summary>
		private string strSig;		
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnLoadSigFile;
		private System.Windows.Forms.Button btnSaveSig;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnLoadSigString;
		private System.Windows.Forms.Button btnSaveSigString;
		private System.Windows.Forms.Button btnSaveImage;
		private AxSIGPLUSLib.AxSigPlus axSigPlus1;
		/// <summary>
		/// Last rendered bitmap bytes, returned by GetSignatureImage.
		/// </summary>
		private byte[] SignImage;
		public DateTime CapturedDateTime;
		/// <summary>
		/// Key data for the encrypted SigString and sig file, given by the host; saving or
		/// loading them throws until it is set.
		/// </summary>
		public string EncryptionKeyData;

		/// <summary>
		/// The check runs on each read, which happens after the handler has already set the modes
		/// and called AutoKeyStart, so the InvalidOperationException leaves those settings changed.
		/// </summary>
		private string KeyData
		{
			get
			{
				if (string.IsNullOrEmpty(this.EncryptionKeyData))
				{
					throw new InvalidOperationException("EncryptionKeyData is not set.");
				}
				return this.EncryptionKeyData;
			}
		}


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SignCaptureControl()
		{
			InitializeComponent();          
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignCaptureControl));
			this.btnSign = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnLoadSigFile = new System.Windows.Forms.Button();
			this.btnSaveSig = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnLoadSigString = new System.Windows.Forms.Button();
			this.btnSaveSigString = new System.Windows.Forms.Button();
			this.btnSaveImage = new System.Windows.Forms.Button();
			this.axSigPlus1 = new AxSIGPLUSLib.AxSigPlus();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axSigPlus1)).BeginInit();
			this.SuspendLayout();
			// 
			// btnSign
			// 
			this.btnSign.Location = new System.Drawing.Point(8, 232);
			this.btnSign.Name = "btnSign";
			this.btnSign.Size = new System.Drawing.Size(80, 32);
			this.btnSign.TabIndex = 1;
			this.btnSign.Text = "Sign";
			this.btnSign.Visible = false;
			this.btnSign.Click += new System.EventHandler(this.StartSignatureCapture);
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(8, 272);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(80, 32);
			this.btnClear.TabIndex = 2;
			this.btnClear.Text = "Clear";
			this.btnClear.Visible = false;
			this.btnClear.Click += new System.EventHandler(this.ClearSignature);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnLoadSigFile);
			this.groupBox1.Controls.Add(this.btnSaveSig);
			this.groupBox1.Location = new System.Drawing.Point(96, 208);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(112, 112);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Signature As File";
			this.groupBox1.Visible = false;
			// 
			// btnLoadSigFile
			// 
			this.btnLoadSigFile.Location = new System.Drawing.Point(16, 64);
			this.btnLoadSigFile.Name = "btnLoadSigFile";
			this.btnLoadSigFile.Size = new System.Drawing.Size(80, 32);
			this.btnLoadSigFile.TabIndex = 6;
			this.btnLoadSigFile.Text = "Load Sig File";
			this.btnLoadSigFile.Click += new System.EventHandler(this.btnLoadSigFile_Click);
			// 
			// btnSaveSig
			// 
			this.btnSaveSig.Location = new System.Drawing.Point(16, 24);
			this.btnSaveSig.Name = "btnSaveSig";
			this.btnSaveSig.Size = new System.Drawing.Size(80, 32);
			this.btnSaveSig.TabIndex = 5;
			this.btnSaveSig.Text = "Save Sig File";
			this.btnSaveSig.Click += new System.EventHandler(this.btnSaveSig_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnLoadSigString);
			this.groupBox2.Controls.Add(this.btnSaveSigString);
			this.groupBox2.Location = new System.Drawing.Point(224, 208);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(136, 112);
			this.groupBox2.TabIndex = 8;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Signature As String";
			this.groupBox2.Visible = false;
			// 
			// btnLoadSigString
			// 
			this.btnLoadSigString.Location = new System.Drawing.Point(16, 64);
			this.btnLoadSigString.Name = "btnLoadSigString";
			this.btnLoadSigString.Size = new System.Drawing.Size(96, 32);
			this.btnLoadSigString.TabIndex = 8;
			this.btnLoadSigString.Text = "Load SigString";
			this.btnLoadSigString.Click += new System.EventHandler(this.btnLoadSigString_Click);
			// 
			// btnSaveSigString
			// 
			this.btnSaveSigString.Location = new System.Drawing.Point(16, 24);
			this.btnSaveSigString.Name = "btnSaveSigString";
			this.btnSaveSigString.Size = new System.Drawing.Size(96, 32);
			this.btnSaveSigString.TabIndex = 7;
			this.btnSaveSigString.Text = "Save SigString";
			this.btnSaveSigString.Click += new System.EventHandler(this.btnSaveSigString_Click);
			// 
			// btnSaveImage
			// 
			this.btnSaveImage.Location = new System.Drawing.Point(376, 232);
			this.btnSaveImage.Name = "btnSaveImage";
			this.btnSaveImage.Size = new System.Drawing.Size(136, 32);
			this.btnSaveImage.TabIndex = 9;
			this.btnSaveImage.Text = "Save Signature Image";
			this.btnSaveImage.Visible = false;
			this.btnSaveImage.Click += new System.EventHandler(this.SaveImage);
            this.axSigPlus1.Enabled = true;
			// 
			// axSigPlus1
			// 
			this.axSigPlus1.Location = new System.Drawing.Point(8, 8);
			this.axSigPlus1.Name = "axSigPlus1";
			this.axSigPlus1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSigPlus1.OcxState")));
			this.axSigPlus1.Size = new System.Drawing.Size(520, 184);
			this.axSigPlus1.TabIndex = 10;
			// 
			// SignCaptureControl
			// 
			this.Controls.Add(this.axSigPlus1);
			this.Controls.Add(this.btnSaveImage);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnSign);
			this.Name = "SignCaptureControl";
			this.Size = new System.Drawing.Size(536, 200);
			this.Load += new System.EventHandler(this.SignCaptureControl_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axSigPlus1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		private void StartSignatureCapture(object sender, System.EventArgs e)
		{
			axSigPlus1.TabletState = 1;
			axSigPlus1.SigCompressionMode = 0;
			
		}
		/// <summary>
		/// Lets a host start capture, since the Sign button is hidden; exceptions from the pad are
		/// rethrown.
		/// </summary>
		public void StartCapture()
		{
			try
			{
				this.StartSignatureCapture(this,new EventArgs());
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}


		private void ClearSignature(object sender, System.EventArgs e)
		{
			axSigPlus1.ClearTablet();
		}
		public void ClearSignature()
		{
			this.ClearSignature(this,new EventArgs());
		}

		private void btnSaveSigString_Click(object sender, System.EventArgs e)
		{
		
			// Encryption mode is 0 while the key data is loaded and becomes 2 only after
			// AutoKeyFinish; the other three key handlers repeat this exact sequence with the same
			// key data.
			axSigPlus1.SigCompressionMode = 1;
			axSigPlus1.EncryptionMode = 0;
			axSigPlus1.AutoKeyStart();
			axSigPlus1.AutoKeyData = this.KeyData;
			axSigPlus1.AutoKeyFinish();
			axSigPlus1.EncryptionMode = 2;
			
			strSig = axSigPlus1.SigString;
		
		}

		private void btnLoadSigString_Click(object sender, System.EventArgs e)
		{
			axSigPlus1.SigCompressionMode = 1;
			axSigPlus1.EncryptionMode = 0;
			axSigPlus1.AutoKeyStart();
			axSigPlus1.AutoKeyData = this.KeyData;
			axSigPlus1.AutoKeyFinish();
			axSigPlus1.EncryptionMode = 2;
			
			axSigPlus1.SigString = strSig;
		}

		private void btnSaveSig_Click(object sender, System.EventArgs e)
		{
			axSigPlus1.SigCompressionMode = 1;
			axSigPlus1.EncryptionMode = 0;
			axSigPlus1.AutoKeyStart();
			axSigPlus1.AutoKeyData = this.KeyData;
			axSigPlus1.AutoKeyFinish();
			axSigPlus1.EncryptionMode = 2;
		        		
			// Save and load use the same fixed path, so each save replaces the previous file.
			axSigPlus1.ExportSigFile(@"c:\myfile.sig");
       
		}

		private void btnLoadSigFile_Click(object sender, System.EventArgs e)
		{
			axSigPlus1.SigCompressionMode = 1;
			axSigPlus1.EncryptionMode = 0;
			axSigPlus1.AutoKeyStart();
			axSigPlus1.AutoKeyData = this.KeyData;
			axSigPlus1.AutoKeyFinish();
			axSigPlus1.EncryptionMode = 2;
			
			axSigPlus1.ImportSigFile(@"c:\myfile.sig");
       	}

		private void SignCaptureControl_Load(object sender, System.EventArgs e)
		{
         }
				
		private void SaveImage(object sender, System.EventArgs e)
		{
			try
			{				  
				// The time recorded is when the image is rendered, not when signing began.
				CapturedDateTime = DateTime.Now;
				SignStartX = axSigPlus1.TabletXStart;
				SignStartY = axSigPlus1.TabletYStart;
				SignStopX = axSigPlus1.TabletXStop;
				SignStopY = axSigPlus1.TabletYStop;
				axSigPlus1.GetSigData(ref SignData);
				// Resets TabletState to 0, not the 1 that StartSignatureCapture sets, so a new
				// capture needs StartCapture again.
				axSigPlus1.TabletState = 0;
				
				axSigPlus1.JustifyMode = 5;
				
				// The bitmap is 500 by 150 with pen width 8, independent of the control's 520 by
				// 184 on-screen size.
				axSigPlus1.ImageXSize = 500;
				axSigPlus1.ImageYSize = 150;
				axSigPlus1.ImagePenWidth = 8;
				
				// The bitmap buffer must be written before its bytes are read, and closed
				// only after the bytes are copied out.
				axSigPlus1.BitMapBufferWrite();
				
				Byte[] buff = (Byte[])axSigPlus1.GetBitmapBufferBytes();
				
				axSigPlus1.BitMapBufferClose();
				SignImage = buff;
                
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Each call renders again through SaveImage, so it also overwrites CapturedDateTime, the
		/// bounds and SignData and resets the tablet state; the null branch is reached only if the
		/// pad hands back no buffer.
		/// </summary>
		public byte[] GetSignatureImage()
		{
			try
			{
				SaveImage(this,new EventArgs());
				if(SignImage!=null)
				{
					return SignImage;
				}
				else
				{
					throw new Exception("Signature Image Null");
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		private void axSigPlus1_PenPoint(object sender, EventArgs e)
		{

		}
		}
	}
