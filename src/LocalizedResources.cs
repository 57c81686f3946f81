using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[DebuggerNonUserCode]
internal sealed class LocalizedResources
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	internal LocalizedResources()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (object.ReferenceEquals(resourceMan, null))
		{
			ResourceManager resourceManager = new ResourceManager(StringDecoder.Decode(-1375335805), typeof(LocalizedResources).Assembly);
			resourceMan = resourceManager;
		}
		return resourceMan;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static Bitmap GetPrimaryBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335769), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetSecondaryBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335760), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetTertiaryBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335735), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetQuaternaryBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335742), resourceCulture);
		return (Bitmap)@object;
	}

	internal static string GetText()
	{
		return GetResourceManager().GetString(StringDecoder.Decode(-1375335717), resourceCulture);
	}

	internal static byte[] GetRawBytes()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335723), resourceCulture);
		return (byte[])@object;
	}

	internal static Bitmap GetHighlightBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335712), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetIconBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335683), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetCursorBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335666), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetOverlayBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335661), resourceCulture);
		return (Bitmap)@object;
	}

	internal static Bitmap GetBackgroundBitmap()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335643), resourceCulture);
		return (Bitmap)@object;
	}

	internal static byte[] GetBinaryBytes()
	{
		object @object = GetResourceManager().GetObject(StringDecoder.Decode(-1375335605), resourceCulture);
		return (byte[])@object;
	}
}
