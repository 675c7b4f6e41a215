/*
 * Image formats numbered 0 to 4, so default(ImageFormat) is Jpeg.
 */
namespace Cymevik.Core.Wpf;

public enum ImageFormat
{
	Jpeg = 0,
	Png = 1,
	Bmp = 2,
	Tiff = 3,
	Gif = 4
}
