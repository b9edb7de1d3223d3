/*
 * Wraps System.Drawing bitmaps as engine images and gives a static drawing API. Background holds
 * one bitmap, SpriteSheet cuts an image into equal-width frames, and Sprite chooses a frame by
 * CurrentFrame. Graphics draws into whatever image SetTarget chose last; GraphicForm sets its back
 * buffer as the target before each scene draw.
 */
using System.Drawing;
using Imaging = System.Drawing.Imaging;

namespace SyneDor.Engine {
	public class Background: BaseImage {
		private Bitmap _Bitmap;
		internal override Image Bitmap => _Bitmap;

		public Background(AssetStream stream) {
			using (stream) {
				using (var bitmap = new Bitmap(stream)) {
					// Copying into a new Bitmap detaches the image from the stream, which GDI+
					// would otherwise need kept open; the stream is disposed right after.
					_Bitmap = new Bitmap(bitmap);
				}
			}
		}

		public Background(int width, int height) {
			_Bitmap = new Bitmap(width, height, Imaging.PixelFormat.Format32bppArgb);
		}

		private Background(Bitmap bitmap) {
			_Bitmap = bitmap;
		}

		internal static Background Clone(Background back, int x, int y, int w, int h) {
			return new Background(back._Bitmap.Clone(new Rectangle(x, y, w, h), back._Bitmap.PixelFormat));
		}
	}

	public class Sprite: BaseImage {
		public SpriteSheet SpriteSheet { get; private set; }
		public float CurrentFrame { get; set; }
		internal override Image Bitmap {
			get {
				// Floors CurrentFrame and wraps it, so with 4 frames 5.7 shows frame 1 and
				// animation loops.
				return SpriteSheet.Bitmaps[Calc.Floor(CurrentFrame) % FrameCount];
			}
		}
		public int FrameCount {
			get {
				return SpriteSheet.FrameCount;
			}
		}
		public string Name { get; private set; }

		public Sprite(string name, SpriteSheet sheet) {
			SpriteSheet = sheet;
			Name = name;
		}

		public override string ToString() {
			return $"Sprite[{Name}:{CurrentFrame}/{FrameCount}]";
		}
	}

	public class SpriteSheet {
		internal Bitmap[] Bitmaps { get; private set; }
		public int Width => Bitmaps[0].Width;
		public int Height => Bitmaps[0].Height;
		public int FrameCount => Bitmaps.Length;
		

		public SpriteSheet(AssetStream stream, int frames = 1) {
			using (stream) {
				using (var bitmap = new Bitmap(stream)) {
					Bitmaps = new Bitmap[frames];
					// Integer division drops leftover columns: a 130 px image split into 4 frames
					// gives 32 px frames and leaves 2 columns unused.
					var w = bitmap.Width / frames;
					for (var i = 0; i < frames; i++) {
						var x = i * w;
						Bitmaps[i] = bitmap.Clone(new Rectangle(x, 0, w, bitmap.Height), bitmap.PixelFormat);
					}
				}
			}
		}
	}

	public abstract class BaseImage {
		internal abstract Image Bitmap { get; }
		public int Width => Bitmap.Width;
		public int Height => Bitmap.Height;
	}

	/// <summary>
	/// A colour as 0xAARRGGBB.
	/// </summary>
	public struct Color {
		public uint ARGB;

		/// <summary>
		/// Lets a literal such as 0xFF000000 be passed wherever a Color is expected.
		/// </summary>
		public static implicit operator Color(uint argb) {
			return new Color { ARGB = argb };
		}
	}

	public class ImageData {
		private Bitmap _Bitmap;

		public static ImageData FromStream(AssetStream stream) {
			// Reuses Background loading so the pixels outlive the stream.
			return new ImageData { _Bitmap = (Bitmap)new Background(stream).Bitmap };
		}

		public int GetPixel(int x, int y) {
			// ToArgb puts alpha in the high byte, so fully opaque colours come back negative.
			return _Bitmap.GetPixel(x, y).ToArgb();
		}
	}

	public static class Graphics {
		private static System.Drawing.Graphics target;
		private static readonly Font font = new Font(FontFamily.GenericSansSerif, 28f, GraphicsUnit.Pixel);

		public static BaseImage Screen { get; internal set; }

		public static void SetTarget(BaseImage image) {
			// The previous Graphics object is disposed before a new one is made for the next
			// image.
			if (target != null) {
				target.Dispose();
			}
			target = System.Drawing.Graphics.FromImage(image.Bitmap);
			target.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
		}

		public static void DrawImage(BaseImage image, Vector2 position) {
			DrawImage(image, position, new Vector2(image.Width, image.Height));
		}

		/// <summary>
		/// Draws the image stretched to size; a negative width mirrors it, drawing it leftwards from position.
		/// </summary>
		public static void DrawImage(BaseImage image, Vector2 position, Vector2 size) {
			target.DrawImage(image.Bitmap, position.X, position.Y, size.X, size.Y);
		}

		public static void DrawBox(Vector2 position, Vector2 size, Color color) {
			using (var brush = new SolidBrush(toColor(color))) {
				target.FillRectangle(brush, position.X, position.Y, size.X, size.Y);
			}
		}

		public static void DrawText(string text, Vector2 position) {
			target.DrawString(text, font, Brushes.Black, position.X, position.Y);
		}

		public static void Clear(Color color) {
			target.Clear(toColor(color));
		}

		private static System.Drawing.Color toColor(Color color) {
			// The cast keeps the bit pattern, so alpha stays in the high byte.
			return System.Drawing.Color.FromArgb((int)color.ARGB);
		}
	}
}
