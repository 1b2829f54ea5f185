/*
 * Opens a window with one SignCaptureControl whose capture starts when the form loads. Sign starts
 * capture again and Clear empties it. Save writes the image bytes to signature.bmp and prints the
 * start and stop points, capture time and SignData to the console.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SigPlusCaptureControl;
namespace Example
{
	/// <summary>
	/// Example host: one form holding one SignCaptureControl and buttons for its public calls.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Form form = new Form();
			form.Text = "SignCaptureControl example";
			form.ClientSize = new Size(536, 250);
			SignCaptureControl sign = new SignCaptureControl();
			form.Controls.Add(sign);
			form.Load += delegate { sign.StartCapture(); };
			AddButton(form, "Sign", 8, delegate { sign.StartCapture(); });
			AddButton(form, "Clear", 96, delegate { sign.ClearSignature(); });
			AddButton(form, "Save", 184, delegate
			{
				File.WriteAllBytes("signature.bmp", sign.GetSignatureImage());
				Console.WriteLine("Start {0},{1} Stop {2},{3} at {4}", sign.SignStartX, sign.SignStartY, sign.SignStopX, sign.SignStopY, sign.CapturedDateTime);
				Console.WriteLine(sign.SignData);
			});
			Application.Run(form);
		}

		private static void AddButton(Form form, string text, int x, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			// Buttons are 80 wide at x 8, 96 and 184, which leaves an 8-pixel gap between them, in
			// one row at y 208 below the control.
			button.Location = new Point(x, 208);
			button.Size = new Size(80, 32);
			button.Click += click;
			form.Controls.Add(button);
		}
	}
}
