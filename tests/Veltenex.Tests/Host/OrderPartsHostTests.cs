using System.Text;
using Xunit;
using static Veltenex.Tests.Host.FromTheStartTests;

namespace Veltenex.Tests.Host;

// Items, notes, systems and documents of an order as a person reaches them through stubs/Host.
[Collection("Android main queue")]
public class OrderPartsHostTests
{
    const string Login = "type company_edit_text 100\ntype email_edit_text TECH1\ntype password_input_layout dana123\ntap login_button\n";

    // The home date picker's OK did nothing (the dialog is its own OK listener); the item editor's quantity stayed empty
    // (announced under the load method's name); the delete sheet crashed on its unnamed icon; the add screen opened
    // under the search screen.
    [Fact]
    public void ItemScreensShowTheLineTheDeleteSheetAndTheAddScreen()
    {
        var (screens, _, _) = Run(Login + $"tap homeDateTextView\ntype android:input {DateTime.Today.AddDays(1):yyyy-MM-dd}\ntap android:button1\n"
            + "tap homeFeedRecyclerView[1]\ntap action_items_recycler_view[0]\ntap orderItemsRecyclerView[0]\nback\n"
            + "hold orderItemsRecyclerView[0]\nback\ntap orderItemsAddFAB\ntype order_details_search_et_layout filter\n"
            + "tap order_details_search_btn\ntap order_details_search_rv[0]/orderDetailsSearchAddButton\n");

        Assert.Contains("homeFeedRecyclerView[1]/orderIdTextView TextView \"10235\"", screens[7]);
        Assert.Contains("orderQuantityEditText TextInputEditText \"4\"", screens[10]);
        Assert.Contains("menuItemTextView TextView \"Delete item\"", screens[12]);
        Assert.Contains("AddNewItemToolbar_Title TextView \"Add item\"", screens[^1]);
        Assert.DoesNotContain("Search for items", screens[^1]);
    }

    // The systems hint's link took no tap; document rows could not be built (the thumbnail service was not registered); a
    // video capture failed on the media headers the stand-in could not read.
    [Fact]
    public void SystemsLinkDocumentsListAndVideoCaptureWork()
    {
        var clip = Path.Combine(Directory.CreateTempSubdirectory("veltenex-clip").FullName, "clip.mp4");
        File.WriteAllBytes(clip, Mp4(640, 360, seconds: 4, frames: 120));
        var (screens, _, _) = Run(Login + "tap homeFeedRecyclerView[1]\ntap action_items_recycler_view[2]\ntap orderReportInfoTextView\nback\n"
            + $"tap action_items_recycler_view[3]\ntap fragment_order_attachment_min_plus\npick {clip}\ntap fragment_order_attachments_video_action\n");

        Assert.Contains("systemsRecyclerView[0]/titleTextView TextView \"S-102 - Furnace\"", screens[7]);
        Assert.Contains("fragment_order_documents[0]/fileNameTextView TextView \"roof-access.txt\"", screens[9]);
        Assert.Contains("fragment_save_or_attach_button Button \"Attach file\"", screens[^1]);
    }

    /// <summary>An MP4 holding only what a media reader takes from its headers: duration, one video track's size and frame count.</summary>
    static byte[] Mp4(int width, int height, int seconds, int frames)
    {
        static byte[] Be(params int[] values) => values.SelectMany(v => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }).ToArray();
        static byte[] Box(string type, params byte[][] parts) => [.. Be(8 + parts.Sum(p => p.Length)), .. Encoding.ASCII.GetBytes(type), .. parts.SelectMany(p => p)];
        var track = Box("trak", Box("tkhd", Be(3, 0, 0, 1, 0, seconds * 1000), new byte[52], Be(width << 16, height << 16)),
            Box("mdia", Box("hdlr", Be(0, 0), Encoding.ASCII.GetBytes("vide"), new byte[12]), Box("minf", Box("stbl", Box("stsz", Be(0, 0, frames))))));
        return [.. Box("ftyp", Encoding.ASCII.GetBytes("isom"), Be(0)), .. Box("moov", Box("mvhd", Be(0, 0, 0, 1000, seconds * 1000), new byte[80]), track), .. Box("mdat", new byte[20000])];
    }
}
