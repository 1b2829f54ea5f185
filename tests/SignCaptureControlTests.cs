/*
 * Drives SignCaptureControl through its public calls and through its inner pad and buttons, which
 * the tests find by name and reach through reflection and PerformClick. Each test gets a new
 * control with the same key data and draws strokes by raising the pad's protected mouse handlers.
 * It then checks the rendered BMP for dark pixels and the start and stop points, and that saved
 * signatures load back unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SigPlusCaptureControl;
using Xunit;
namespace SigPlusCaptureControl.Tests
{
	public class SignCaptureControlTests
	{
		private readonly SignCaptureControl sign = new SignCaptureControl();

		public SignCaptureControlTests()
		{
			// xUnit builds a new instance for each test, so every test starts with a fresh control
			// carrying this key data.
			this.sign.EncryptionKeyData = "host key data";
		}

		// Raises mouse down, moves and up on the pad, as the mouse gives them.
		private void Stroke(params int[] xy)
		{
			// Find searches child controls recursively, and indexing throws if no control has that
			// name.
			Control pad = this.sign.Controls.Find("axSigPlus1", true)[0];
			// xy holds x,y pairs and needs at least one pair: Stroke(10, 20, 60, 40, 90, 30) gives
			// a down at 10,20, moves to 60,40 and 90,30, then an up at 90,30.
			for (int i = 0; i < xy.Length; i += 2)
			{
				string name = i == 0 ? "OnMouseDown" : "OnMouseMove";
				this.Raise(pad, name, xy[i], xy[i + 1]);
			}
			this.Raise(pad, "OnMouseUp", xy[xy.Length - 2], xy[xy.Length - 1]);
		}

		private void Raise(Control pad, string name, int x, int y)
		{
			// Down and up carry the left button, which the pad's down handler requires before it
			// starts a stroke; moves carry no button, as a hover would.
			MouseEventArgs e = new MouseEventArgs(name == "OnMouseMove" ? MouseButtons.None : MouseButtons.Left, 1, x, y, 0);
			// The handlers are virtual, so invoking Control's protected method runs the pad's
			// overrides.
			typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pad, new object[] { e });
		}

		private void Click(string name)
		{
			Control button = this.sign.Controls.Find(name, true)[0];
			// PerformClick raises Click only when the button can be selected, which needs it and
			// its parents visible, so the parent is made visible first.
			button.Parent.Visible = true;
			((Button)button).PerformClick();
		}

		private bool Blank()
		{
			return Blank(this.sign.GetSignatureImage());
		}

		private static bool Blank(byte[] image)
		{
			using (Bitmap bmp = new Bitmap(new MemoryStream(image)))
			{
				// Every image is expected at 500 by 150 pixels, whatever was drawn.
				Assert.Equal(new Size(500, 150), bmp.Size);
				for (int x = 0; x < bmp.Width; x++)
				{
					for (int y = 0; y < bmp.Height; y++)
					{
						// Any pixel darker than mid-brightness counts as ink, since white gives 1
						// and black gives 0.
						if (bmp.GetPixel(x, y).GetBrightness() < 0.5)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		// Draws two strokes, saves them with the hidden button, clears and loads them back.
		private void SaveClearLoad(string save, string load)
		{
			this.sign.StartCapture();
			this.Stroke(10, 20, 60, 40, 90, 30);
			this.Stroke(30, 80, 120, 70);
			this.Click(save);
			this.sign.GetSignatureImage();
			string data = this.sign.SignData;
			this.sign.ClearSignature();
			this.Click(load);
			Assert.False(this.Blank());
			Assert.Equal(data, this.sign.SignData);
		}

		[Fact]
		public void CaptureGivesImagePointsAndDataThenEnds()
		{
			this.sign.StartCapture();
			this.Stroke(10, 20, 60, 40, 90, 30);
			this.Stroke(30, 80, 120, 70);
			byte[] image = this.sign.GetSignatureImage();
			Assert.False(Blank(image));
			// Start is the first point of the first stroke and stop is the last point of the last
			// stroke, so here they are 10,20 and 120,70.
			Assert.Equal(new[] { 10, 20, 120, 70 }, new[] { this.sign.SignStartX, this.sign.SignStartY, this.sign.SignStopX, this.sign.SignStopY });
			Assert.NotEqual("", this.sign.SignData);
			Assert.True(DateTime.Now - this.sign.CapturedDateTime < TimeSpan.FromMinutes(1));
			this.Stroke(200, 100, 300, 150);
			// Strokes drawn after the image was taken must leave it unchanged, which shows that
			// capture has ended.
			Assert.Equal(image, this.sign.GetSignatureImage());
		}

		[Fact]
		public void NoCaptureBeforeStart()
		{
			this.Stroke(10, 20, 60, 40);
			// Without StartCapture the strokes must leave no ink.
			Assert.True(this.Blank());
		}

		[Fact]
		public void ClearEmptiesThePad()
		{
			this.sign.StartCapture();
			this.Stroke(10, 20, 60, 40);
			this.sign.ClearSignature();
			Assert.True(this.Blank());
		}

		[Fact]
		public void SigStringLoadsBackAndIsEmptyBeforeSave()
		{
			this.sign.StartCapture();
			this.Stroke(10, 20, 60, 40);
			// Loading before any save must leave the pad blank, dropping the stroke just drawn.
			this.Click("btnLoadSigString");
			Assert.True(this.Blank());
			this.SaveClearLoad("btnSaveSigString", "btnLoadSigString");
		}

		[Fact]
		public void SigFileLoadsBack()
		{
			try
			{
				this.SaveClearLoad("btnSaveSig", "btnLoadSigFile");
				// The host's key data, not one fixed in the code, encrypts the file.
				string saved = File.ReadAllText(@"c:\myfile.sig");
				// The same strokes saved under different key data must give different file
				// contents.
				this.sign.EncryptionKeyData = "other key data";
				this.Click("btnSaveSig");
				Assert.NotEqual(saved, File.ReadAllText(@"c:\myfile.sig"));
			}
			finally
			{
				// The file is removed even when an assertion fails.
				File.Delete(@"c:\myfile.sig");
			}
		}
	}
}
