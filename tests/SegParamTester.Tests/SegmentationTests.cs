/*
 * Runs Form1's snake and graph cut on synthetic gray pictures and checks the pictures it shows by
 * counting pixels. A snake-output pixel is inside when its red value is nonzero. The final result
 * is read bare, with the info box unchecked, where 255 marks object. Areas are compared with a
 * disk of radius 30, within a tolerance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SegParamTester.Tests
{
    public class SegmentationTests
    {
        /// <summary>
        /// π × 900 is about 2827 pixels. The snake must land within 10% of it (about 2545 to 3110),
        /// and the graph cut within 15%.
        /// </summary>
        const double DiskArea = Math.PI * 30 * 30;

        static bool Inside(Color color)
        {
            return color.R != 0;
        }

        /// <summary>The snake output is 0 outside the contour; its rim is the inside pixels next to outside ones.</summary>
        static bool OnRim(Bitmap snake, int x, int y)
        {
            // This reads all four neighbours, so callers must keep x and y off the picture's
            // border.
            return Inside(snake.GetPixel(x, y)) && (!Inside(snake.GetPixel(x - 1, y)) || !Inside(snake.GetPixel(x + 1, y))
                || !Inside(snake.GetPixel(x, y - 1)) || !Inside(snake.GetPixel(x, y + 1)));
        }

        /// <summary>The final result without segmentation info: 255 for object, 0 for background.</summary>
        static Bitmap Segmentation(Form1 form)
        {
            // Unchecking the info box redraws the final picture without its red marks, as the
            // double-click test confirms by counting red pixels.
            FormHarness.Find<CheckBox>(form, "chkboxShowGC").Checked = false;
            return FormHarness.Shown(form, "pbFinalResult");
        }

        [Fact]
        public void SnakeWithDefaultsFindsTheDiskRim()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Select(form, FormHarness.Disk(), "radioSnake");
                Bitmap snake = FormHarness.Shown(form, "pbSnakeOutput");

                Assert.InRange(FormHarness.Count(snake, (x, y, c) => Inside(c)), 0.9 * DiskArea, 1.1 * DiskArea);
                // Skipping the outer row and column keeps OnRim inside the bitmap. Every rim pixel
                // must lie within 3 of radius 30.
                Assert.Equal(0, FormHarness.Count(snake, (x, y, c) => x > 0 && y > 0 && x < 159 && y < 119
                    && OnRim(snake, x, y) && Math.Abs(FormHarness.Distance(x, y) - 30) > 3));
                // Snake mode runs no graph cut.
                Assert.Null(FormHarness.Shown(form, "pbFinalResult"));
            }
        }

        [Fact]
        public void SnakeAndGraphCutKeepBothOfTwoDisks()
        {
            using (Form1 form = FormHarness.Open())
            {
                // Disks at (50, 60) and (170, 60).
                FormHarness.Select(form, FormHarness.Picture(220, 120, (x, y) =>
                    FormHarness.Distance(x + 30, y) <= 30 || FormHarness.Distance(x - 90, y) <= 30 ? 40 : 220), "radioFullSeg");
                Bitmap snake = FormHarness.Shown(form, "pbSnakeOutput"), bare = Segmentation(form);

                foreach (bool left in new[] { true, false })
                {
                    // Column 110 lies midway between the centres at x = 50 and x = 170, so each
                    // disk is counted on its own side.
                    Assert.InRange(FormHarness.Count(snake, (x, y, c) => x < 110 == left && Inside(c)), 0.9 * DiskArea, 1.1 * DiskArea);
                    Assert.InRange(FormHarness.Count(bare, (x, y, c) => x < 110 == left && c.R == 255), 0.85 * DiskArea, 1.15 * DiskArea);
                }
            }
        }

        [Fact]
        public void RunSnakeNeedsASelectionAndLoadsTheImageFirst()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Click(form, "cmdRunSnake");
                FormHarness.Click(form, "cmdRunGraphcut");
                // Without a selected image, neither button produces a picture.
                Assert.Null(FormHarness.Shown(form, "pbSnakeOutput"));
                Assert.Null(FormHarness.Shown(form, "pbFinalResult"));

                FormHarness.Select(form, FormHarness.Disk(), "radioNone");
                // Selecting in None mode loads nothing. Run snake then loads the image, shows it
                // and runs.
                Assert.Null(FormHarness.Shown(form, "pbPreview"));
                FormHarness.Click(form, "cmdRunSnake");
                Assert.NotNull(FormHarness.Shown(form, "pbPreview"));
                Assert.NotNull(FormHarness.Shown(form, "pbSnakeOutput"));
            }
        }

        [Fact]
        public void FullSegmentationMarksTheDiskAndFollowsTheSnakeParameters()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Select(form, FormHarness.Disk(), "radioFullSeg");
                Assert.InRange(FormHarness.Count(Segmentation(form), (x, y, c) => c.R == 255), 0.85 * DiskArea, 1.15 * DiskArea);

                // Without an edge force nothing stops the balloon; Run graphcut runs the out-of-date snake again.
                FormHarness.Find<NumericUpDown>(form, "parSnEdge").Value = 0;
                FormHarness.Click(form, "cmdRunGraphcut");
                // The runaway snake ends up covering at most half the disk, and the graph cut
                // built on it follows suit.
                Assert.InRange(FormHarness.Count(FormHarness.Shown(form, "pbSnakeOutput"), (x, y, c) => Inside(c)), 0, DiskArea / 2);
                Assert.InRange(FormHarness.Count(Segmentation(form), (x, y, c) => c.R == 255), 0, DiskArea / 2);
            }
        }

        [Fact]
        public void OddSizedImageGivesResultsOneColumnAndRowSmaller()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Select(form, FormHarness.Disk(161, 121), "radioFullSeg");

                Assert.Equal(new Size(161, 121), FormHarness.Shown(form, "pbSnakeOutput").Size);
                // The final result drops the odd column and row, so 161 × 121 becomes 160 × 120,
                // while the snake output keeps the image's size.
                Assert.Equal(new Size(160, 120), FormHarness.Shown(form, "pbFinalResult").Size);
                Assert.Equal(new Size(160, 120), Segmentation(form).Size);
            }
        }

        [Fact]
        public void SmoothnessDecidesALightSpeckInsideTheDisk()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Find<NumericUpDown>(form, "parPGCedgeSmooth").Value = 0;
                FormHarness.Find<NumericUpDown>(form, "parGCsmooth").Value = 0;
                // The speck is the 3 × 3 square around the centre, set to the background gray
                // inside the dark disk.
                FormHarness.Select(form, FormHarness.Picture(160, 120, (x, y) =>
                    Math.Abs(x - 80) <= 1 && Math.Abs(y - 60) <= 1 ? 220 : FormHarness.Distance(x, y) <= 30 ? 40 : 220), "radioFullSeg");
                Bitmap bare = Segmentation(form);
                // With both smoothness values at zero, the speck follows its own gray and comes
                // out as background. (70, 60), 10 pixels from the centre, is object.
                Assert.Equal(0, bare.GetPixel(80, 60).R);
                Assert.Equal(255, bare.GetPixel(70, 60).R);

                // At a high smoothness the speck's short border costs more than calling it object.
                FormHarness.Find<NumericUpDown>(form, "parGCsmooth").Value = 1000000;
                // Only parGCsmooth was raised; parPGCedgeSmooth stays at 0.
                FormHarness.Click(form, "cmdRunGraphcut");
                bare = Segmentation(form);
                Assert.Equal(255, bare.GetPixel(80, 60).R);
                Assert.Equal(255, bare.GetPixel(70, 60).R);
            }
        }

        [Fact]
        public void HalfValueAboveAMidGrayRingMakesItObject()
        {
            using (Form1 form = FormHarness.Open())
            {
                // Background 250, a ring of gray 130 and a dark core of 10.
                FormHarness.Select(form, FormHarness.Picture(160, 120, (x, y) =>
                    FormHarness.Distance(x, y) <= 15 ? 10 : FormHarness.Distance(x, y) <= 40 ? 130 : 250), "radioFullSeg");
                // (108, 60) lies 28 pixels from the centre, inside the ring of gray 130, and comes
                // out as background at the default half value.
                Assert.Equal(0, Segmentation(form).GetPixel(80 + 28, 60).R);

                FormHarness.Find<NumericUpDown>(form, "parGChalf").Value = 0.9m;
                FormHarness.Click(form, "cmdRunGraphcut");
                Assert.Equal(255, Segmentation(form).GetPixel(80 + 28, 60).R);
            }
        }

        [Fact]
        public void InfoBoxSwitchesTheFinalPictureAndDoubleClickSavesIt()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Select(form, FormHarness.Disk(), "radioFullSeg");
                Func<int, int, Color, bool> red = (x, y, c) => c.R == 255 && c.G == 0;
                // With the info box on, the final picture carries between 100 and 400 pure red
                // pixels; the bare picture has none.
                Assert.InRange(FormHarness.Count(FormHarness.Shown(form, "pbFinalResult"), red), 100, 400);
                Assert.Equal(0, FormHarness.Count(Segmentation(form), red));

                string folder = FormHarness.Folder(), previous = Environment.CurrentDirectory;
                // The image is saved as output.bmp in the current directory. The directory is
                // pointed at an empty folder here and restored in finally, so later tests see the
                // old value.
                Environment.CurrentDirectory = folder;
                try
                {
                    PictureBox final = FormHarness.Find<PictureBox>(form, "pbFinalResult");
                    // The double click is raised by calling the protected OnMouseDoubleClick
                    // through reflection, with a two-click left-button event.
                    typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(final, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });
                }
                finally
                {
                    Environment.CurrentDirectory = previous;
                }
                // The saved file starts with the bitmap signature "BM", and its disk centre reads
                // R 255.
                Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(folder, "output.bmp")), 0, 2));
                using (Bitmap saved = new Bitmap(Path.Combine(folder, "output.bmp")))
                    Assert.Equal(255, saved.GetPixel(80, 60).R);
            }
        }
    }
}
