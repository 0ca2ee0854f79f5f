/*
 * Opens Form1, either through Module1.Main or through FormHarness.Open, and checks what a user
 * sees. That covers the window title and tab names, the image list that follows the typed folder,
 * and the preview picture sized to the selected image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SegParamTester.Tests
{
    public class FormTests
    {
        [Fact]
        public void MainOpensTheWindowWithItsTitleAndTabs()
        {
            string title = null;
            string[] inputs = null, outputs = null;
            EventHandler idle = null;
            // Main blocks in its message loop, so the checks run from the first Idle event. The
            // handler unhooks itself first so it reads the form only once, and closing the form
            // lets Main return.
            idle = (sender, e) => {
                Application.Idle -= idle;
                Form form = Application.OpenForms.Cast<Form>().Single(f => f is Form1);
                title = form.Text;
                inputs = FormHarness.Find<TabControl>(form, "tabInputs").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
                outputs = FormHarness.Find<TabControl>(form, "tabOutputs").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
                form.Close();
            };
            Application.Idle += idle;

            Assert.Equal(0, Module1.Main(new string[0]));
            // Only the end of the title is fixed, so any prefix before it is accepted.
            Assert.EndsWith(" Segmentation Parameter Selection Tool", title);
            Assert.Equal(new[] { "Select File", "Parameters" }, inputs);
            Assert.Equal(new[] { "Final result", "Snake output", "Preview" }, outputs);
            Assert.Equal(32, Module1.DefaultRightPadding);
            Assert.Equal(32, Module1.DefaultLeftPadding);
        }

        [Fact]
        public void TypedFolderListsItsImagesByName()
        {
            using (Form1 form = FormHarness.Open())
            {
                ListView list = FormHarness.Find<ListView>(form, "listViewImages");
                // Only the two image files are listed, whatever the case of their extension, and
                // in name order even though they were written as b, notes, a.
                FormHarness.Find<TextBox>(form, "textBoxPath").Text = FormHarness.Folder("b.PNG", "notes.txt", "a.jpg");
                Assert.Equal(new[] { "a.jpg", "b.PNG" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());

                // A folder that does not exist empties the list instead of keeping the previous
                // entries.
                FormHarness.Find<TextBox>(form, "textBoxPath").Text = "/no/such/folder";
                Assert.Empty(list.Items);
            }
        }

        [Fact]
        public void PreviewShowsTheSelectedImageAtItsOwnSize()
        {
            using (Form1 form = FormHarness.Open())
            {
                FormHarness.Select(form, FormHarness.Disk(90, 70), "radioPreview");

                Assert.Equal(new Size(90, 70), FormHarness.Shown(form, "pbPreview").Size);
                Assert.Equal(new Size(90, 70), FormHarness.Find<PictureBox>(form, "pbPreview").Size);
                // Preview mode runs no snake, so the snake picture stays empty.
                Assert.Null(FormHarness.Shown(form, "pbSnakeOutput"));
            }
        }
    }
}
