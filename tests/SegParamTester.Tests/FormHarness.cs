using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SegParamTester.Tests
{
    /// <summary>Drives Form1 as a user would: shown under the display, its controls found by name.</summary>
    internal static class FormHarness
    {
        internal static Form1 Open()
        {
            Form1 form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        internal static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        internal static string Folder(params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), "segtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in files)
                File.WriteAllText(Path.Combine(folder, file), "");
            return folder;
        }

        /// <summary>A gray picture with a little noise (-6 .. 6), the same every time.</summary>
        internal static Bitmap Picture(int width, int height, Func<int, int, int> gray)
        {
            Random noise = new Random(7);
            Bitmap bitmap = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int value = Math.Max(0, Math.Min(255, gray(x, y) + noise.Next(-6, 7)));
                    bitmap.SetPixel(x, y, Color.FromArgb(value, value, value));
                }
            return bitmap;
        }

        internal static double Distance(int x, int y)
        {
            return Math.Sqrt((x - 80) * (x - 80) + (y - 60) * (y - 60));
        }

        /// <summary>Background 220 with a disk of radius 30 and gray 40 at (80, 60).</summary>
        internal static Bitmap Disk(int width = 160, int height = 120)
        {
            return Picture(width, height, (x, y) => Distance(x, y) <= 30 ? 40 : 220);
        }

        /// <summary>Saves the image into a new folder, types that folder's path and selects the image in the given mode.</summary>
        internal static void Select(Form1 form, Bitmap image, string mode)
        {
            string folder = Folder();
            image.Save(Path.Combine(folder, "image.png"), ImageFormat.Png);
            Find<RadioButton>(form, mode).Checked = true;
            Find<TextBox>(form, "textBoxPath").Text = folder;
            Find<ListView>(form, "listViewImages").Items[0].Selected = true;
            Application.DoEvents();
        }

        /// <summary>Presses a button of the Parameters tab, which is brought to the front for it.</summary>
        internal static void Click(Form1 form, string button)
        {
            Find<TabControl>(form, "tabInputs").SelectedIndex = 1;
            Find<Button>(form, button).PerformClick();
            Application.DoEvents();
        }

        internal static Bitmap Shown(Form1 form, string pictureBox)
        {
            return (Bitmap)Find<PictureBox>(form, pictureBox).Image;
        }

        internal static int Count(Bitmap bitmap, Func<int, int, Color, bool> which)
        {
            int count = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (which(x, y, bitmap.GetPixel(x, y)))
                        count++;
            return count;
        }
    }
}
