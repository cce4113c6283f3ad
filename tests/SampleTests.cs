/*
 * Drives the file-browser sample scene through Host. Each test works a numbered control and passes
 * the dialog's answer as the line Host feeds to console input. It then finds a scene object by
 * name and reads its text or texture. An empty answer is expected to act as a cancelled dialog.
 */
using System.IO;
using BigGustave;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SampleTests
{
    /// <summary>
    /// GameObject.Find returns null for an unknown name, so a renamed object fails the test with a
    /// NullReferenceException.
    /// </summary>
    private static T Output<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void AnOpenedTextFileShows()
    {
        var host = new Host(Scenes.Samples);
        host.Control("2", host.Write("a.txt", "first"));
        Assert.Equal("first", Output<Text>("CanvasSampleOpenFileText").text);
    }

    [Fact]
    public void FilesOpenedTogetherShowJoinedInTheirOrder()
    {
        var host = new Host(Scenes.Samples);
        // Both paths go into one answer, joined with Path.PathSeparator, and the contents are
        // expected to appear without a separator in the order given: b before a.
        host.Control("3", host.Write("b.txt", "second") + Path.PathSeparator + host.Write("a.txt", "first"));
        Assert.Equal("secondfirst", Output<Text>("CanvasSampleOpenFileTextMultiple").text);
    }

    [Fact]
    public void AnOpenedImageGivesItsTexture()
    {
        var host = new Host(Scenes.Samples);
        string path = Path.Combine(host.dir, "image.png");
        // Only the 3 by 2 size of the decoded texture is checked, not its pixels.
        File.WriteAllBytes(path, PngBuilder.Create(3, 2, true).Save());
        host.Control("1", path);
        Texture texture = Output<RawImage>("CanvasSampleOpenFileImage").texture;
        Assert.Equal((3, 2), (texture.width, texture.height));
    }

    [Fact]
    public void TheSavedFilesHoldTheTextAndTheRedImage()
    {
        var host = new Host(Scenes.Samples);
        // The text is saved before the image; the image check covers red, green and blue on every
        // one of the 10,000 pixels but not alpha.
        host.Control("5", Path.Combine(host.dir, "saved.txt"));
        host.Control("4", Path.Combine(host.dir, "saved.png"));

        Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(Path.Combine(host.dir, "saved.txt")));
        Png png = Png.Open(File.ReadAllBytes(Path.Combine(host.dir, "saved.png")));
        Assert.Equal((100, 100), (png.Width, png.Height));
        for (int x = 0; x < 100; x++)
            for (int y = 0; y < 100; y++)
                Assert.Equal((255, 0, 0), (png.GetPixel(x, y).R, png.GetPixel(x, y).G, png.GetPixel(x, y).B));
    }

    [Fact]
    public void TheDropdownButtonShowsTheValuesOnceOneIsPicked()
    {
        var host = new Host(Scenes.Samples);
        // Controls 7 and 8 take a value after the space; pressing 6 with only one of them set
        // gives the error, and pressing it with both set lists them as "1 - 2".
        host.Control("7 1");
        host.Control("6");
        Assert.Equal("Error: Please make a selection", Output<TextMeshProUGUI>("DropdownSample").text);
        host.Control("8 2");
        host.Control("6");
        Assert.Equal("Selected values:\n1 - 2", Output<TextMeshProUGUI>("DropdownSample").text);
    }

    [Fact]
    public void ACancelledDialogWritesAndChangesNothing()
    {
        var host = new Host(Scenes.Samples);
        // Host appends a newline, so each dialog reads an empty line; afterwards the temp
        // directory must be empty and every display unchanged.
        foreach (string button in new[] { "1", "2", "3", "4", "5" })
            host.Control(button, "");

        Assert.Empty(Directory.GetFiles(host.dir));
        Assert.Null(Output<RawImage>("CanvasSampleOpenFileImage").texture);
        Assert.Equal("", Output<Text>("CanvasSampleOpenFileText").text);
        Assert.Equal("", Output<Text>("CanvasSampleOpenFileTextMultiple").text);
    }
}
