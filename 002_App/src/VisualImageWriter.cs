/*
 * Renders WPF visuals to bitmaps and writes them as image files. SaveImages writes one file per
 * visual and numbers the names when there are several. For each file it gets a fresh encoder from
 * CreateEncoder, and SaveVisual renders into it and saves. SaveMultiPageTiff instead writes every
 * visual into one TIFF as separate frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cymevik.Core.Wpf;

public static class VisualImageWriter
{
	/// <summary>
	/// Returns a new encoder for the format, with JPEG set to maximum quality; any unlisted format
	/// throws ArgumentException.
	/// </summary>
	private static BitmapEncoder CreateEncoder(ImageFormat format)
	{
		switch (format)
		{
		case ImageFormat.Jpeg:
			return new JpegBitmapEncoder
			{
				QualityLevel = 100
			};
		case ImageFormat.Png:
			return new PngBitmapEncoder();
		case ImageFormat.Bmp:
			return new BmpBitmapEncoder();
		case ImageFormat.Tiff:
			return new TiffBitmapEncoder();
		case ImageFormat.Gif:
			return new GifBitmapEncoder();
		default:
			throw new ArgumentException(StringResolver.GetString(1913273304), StringResolver.GetString(1913273337));
		}
	}

	/// <summary>
	/// FileMode.Create replaces any existing file, and this method adds exactly one frame to the
	/// given encoder.
	/// </summary>
	private static void SaveVisual(string path, BitmapEncoder encoder, Visual visual, int width, int height, double dpiX, double dpiY)
	{
		using (FileStream fileStream = new FileStream(path, FileMode.Create))
		{
			RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Default);
			bitmap.Render(visual);
			BitmapFrame frame = BitmapFrame.Create(bitmap);
			encoder.Frames.Add(frame);
			encoder.Save(fileStream);
			fileStream.Flush();
		}
	}

	public static void SaveImages(string path, IList<Visual> visuals, ImageFormat format, int width, int height, double dpiX, double dpiY)
	{
		// An empty list writes nothing and creates no directory.
		if (visuals.Count == 0)
		{
			return;
		}
		string directoryName = Path.GetDirectoryName(path);
		// A bare file name has no directory to create.
		if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
		{
			Directory.CreateDirectory(directoryName);
		}
		if (visuals.Count > 1)
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
			string extension = Path.GetExtension(path);
			int item = 0;
			int num = 1;
			while (item < visuals.Count)
			{
				// The name joins the base name, a 1-based counter and the original extension
				// through a resolved format string; three visuals give counters 1, 2 and 3.
				string filePath = Path.Combine(directoryName, string.Format(StringResolver.GetString(1913273222), fileNameWithoutExtension, num, extension));
				// A new encoder per file keeps frames of earlier visuals out of later files.
				SaveVisual(filePath, CreateEncoder(format), visuals[item], width, height, dpiX, dpiY);
				item++;
				num++;
			}
		}
		else
		{
			SaveVisual(path, CreateEncoder(format), visuals[0], width, height, dpiX, dpiY);
		}
	}

	public static void SaveMultiPageTiff(string path, IEnumerable<Visual> visuals, int width, int height, double dpiX, double dpiY, bool unused, TiffCompressOption compression)
	{
		TiffBitmapEncoder encoder = new TiffBitmapEncoder();
		encoder.Compression = compression;
		foreach (Visual visual in visuals)
		{
			RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Default);
			bitmap.Render(visual);
			BitmapFrame frame = BitmapFrame.Create(bitmap);
			encoder.Frames.Add(frame);
		}
		// The file is opened only after every frame is rendered, so a failed render leaves any
		// existing file untouched.
		using (FileStream fileStream = new FileStream(path, FileMode.Create))
		{
			encoder.Save(fileStream);
			fileStream.Flush();
		}
	}
}
