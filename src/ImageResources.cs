using System.Drawing;

/// <summary>
/// The 16x16 book images of the help outline (blank placeholders).
/// </summary>
internal static class ImageResources {
    internal static Image HelpOpenBook() {
        return new Bitmap(16, 16);
    }

    internal static Image HelpClosedBook() {
        return new Bitmap(16, 16);
    }

    internal static Image HelpOpenBookLink() {
        return new Bitmap(16, 16);
    }

    internal static Image HelpClosedBookLink() {
        return new Bitmap(16, 16);
    }

    internal static Image HelpClosedBookDotted() {
        return new Bitmap(16, 16);
    }
}
