// Stand-in for the signature pad's ActiveX control (AxSIGPLUSLib.AxSigPlus), which needs COM,
// the pad and its driver. The mouse is the pen; only the members SignCaptureControl calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
namespace AxSIGPLUSLib
{
	/// <summary>
	/// Derives from Control, whereas a generated ActiveX wrapper derives from AxHost, so no COM
	/// object is ever created here.
	/// </summary>
	public class AxSigPlus : System.Windows.Forms.Control, ISupportInitialize
	{
		private List<List<Point>> strokes = new List<List<Point>>();
		private List<Point> stroke;
		private string keyData;
		private byte[] key;
		private byte[] buffer;

		public AxSigPlus()
		{
			this.BackColor = Color.White;
		}

		/// <summary>
		/// In this stub OcxState only stores the value; on AxHost, setting it hands the persisted
		/// state to the ActiveX control.
		/// </summary>
		public AxHost.State OcxState { get; set; }
		public int TabletState { get; set; }
		public int SigCompressionMode { get; set; }
		public int EncryptionMode { get; set; }
		public int JustifyMode { get; set; }
		public int ImageXSize { get; set; }
		public int ImageYSize { get; set; }
		public int ImagePenWidth { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (this.TabletState == 1 && e.Button == MouseButtons.Left)
			{
				this.stroke = new List<Point> { e.Location };
				this.strokes.Add(this.stroke);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (this.stroke != null)
			{
				this.stroke.Add(e.Location);
				this.Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.stroke = null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			this.Draw(e.Graphics, 2, 1, 0, 0);
		}

		private void Draw(Graphics g, int width, float scale, float dx, float dy)
		{
			using (Pen pen = new Pen(Color.Black, width))
			{
				foreach (List<Point> s in this.strokes.Where(s => s.Count > 1))
				{
					g.DrawLines(pen, s.Select(p => new PointF(p.X * scale + dx, p.Y * scale + dy)).ToArray());
				}
			}
		}

		public void ClearTablet()
		{
			this.strokes.Clear();
			this.stroke = null;
			this.Invalidate();
		}

		public void AutoKeyStart()
		{
			this.keyData = "";
		}

		public string AutoKeyData
		{
			set { this.keyData += value; }
		}

		public void AutoKeyFinish()
		{
			using (SHA256 sha = SHA256.Create())
			{
				this.key = sha.ComputeHash(Encoding.UTF8.GetBytes(this.keyData));
			}
		}

		private byte[] Crypt(byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i] ^= this.key[i % this.key.Length];
			}
			return data;
		}

		public string SigString
		{
			get
			{
				string text = this.PlainText();
				return this.EncryptionMode == 2 ? Convert.ToBase64String(this.Crypt(Encoding.UTF8.GetBytes(text))) : text;
			}
			set
			{
				this.ClearTablet();
				if (string.IsNullOrEmpty(value))
				{
					return;
				}
				string text = this.EncryptionMode == 2 ? Encoding.UTF8.GetString(this.Crypt(Convert.FromBase64String(value))) : value;
				foreach (string s in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					this.strokes.Add(s.Split(' ').Select(p => p.Split(',')).Select(xy => new Point(int.Parse(xy[0]), int.Parse(xy[1]))).ToList());
				}
			}
		}

		private string PlainText()
		{
			return string.Join(";", this.strokes.Select(s => string.Join(" ", s.Select(p => p.X + "," + p.Y))));
		}

		public void ExportSigFile(string path)
		{
			File.WriteAllText(path, this.SigString);
		}

		public void ImportSigFile(string path)
		{
			this.SigString = File.ReadAllText(path);
		}

		private Point[] Points
		{
			get { return this.strokes.SelectMany(s => s).ToArray(); }
		}

		public int TabletXStart
		{
			get { return this.Points.FirstOrDefault().X; }
		}

		public int TabletYStart
		{
			get { return this.Points.FirstOrDefault().Y; }
		}

		public int TabletXStop
		{
			get { return this.Points.LastOrDefault().X; }
		}

		public int TabletYStop
		{
			get { return this.Points.LastOrDefault().Y; }
		}

		public void GetSigData(ref string data)
		{
			data = this.PlainText();
		}

		public void BitMapBufferWrite()
		{
			float scale = 1, dx = 0, dy = 0;
			Point[] points = this.Points;
			if (this.JustifyMode == 5 && points.Length > 0)
			{
				// Scale the signature to fit inside a margin of one pen width, and centre it.
				int left = points.Min(p => p.X), top = points.Min(p => p.Y);
				int w = Math.Max(1, points.Max(p => p.X) - left), h = Math.Max(1, points.Max(p => p.Y) - top);
				int m = this.ImagePenWidth;
				scale = Math.Min((this.ImageXSize - 2f * m) / w, (this.ImageYSize - 2f * m) / h);
				dx = (this.ImageXSize - w * scale) / 2 - left * scale;
				dy = (this.ImageYSize - h * scale) / 2 - top * scale;
			}
			using (Bitmap bmp = new Bitmap(this.ImageXSize, this.ImageYSize))
			using (Graphics g = Graphics.FromImage(bmp))
			using (MemoryStream ms = new MemoryStream())
			{
				g.Clear(Color.White);
				this.Draw(g, this.ImagePenWidth, scale, dx, dy);
				bmp.Save(ms, ImageFormat.Bmp);
				this.buffer = ms.ToArray();
			}
		}

		public object GetBitmapBufferBytes()
		{
			return this.buffer;
		}

		public void BitMapBufferClose()
		{
			this.buffer = null;
		}
	}
}
